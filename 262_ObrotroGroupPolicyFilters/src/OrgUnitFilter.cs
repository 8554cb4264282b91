using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Management.Automation;
using Obrotro.GroupPolicy.Filters.AttributeTypes;
using Utilities = Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>
    /// An organization unit filter, which can only be created through Powershell.
    /// </summary>
    [Filter("OU", typeof(OrgUnitParameters), typeof(Views.OrgUnitFilterEdit),typeof(Views.OrgUnitFilterEdit), "1.0", "P=XD;P=XA;S=XA;S=XD", Phase.Computer, Phase.User)]
    public sealed class OrgUnitFilter : ValueBasedFilter
    {

        
        
        /// <summary>
        /// Instantiate an OU filter.
        /// </summary>
        /// <param name="propertyBag">Transaction property bag to populate.</param>
        /// <param name="parameters">OUFilter parameters.</param>
        public OrgUnitFilter(Utilities.Transactions.TransactionalPropertyBag propertyBag, OrgUnitParameters parameters)
            :
            base(propertyBag)
        {
            // DN and FilterValue cannot both be supplied. DN takes priority; if neither is given,
            // the filter starts empty and fails Validate.
            if (!String.IsNullOrEmpty(parameters.DN))
            {
                if (!String.IsNullOrEmpty(parameters.FilterValue))
                {
                    throw new ParameterBindingException(Resources.Strings.OUErrorInvalidParameters);
                }
                
                
                DN = parameters.DN;
                
            }
            else if (!String.IsNullOrEmpty(parameters.FilterValue))
            {
                FilterValue = parameters.FilterValue;
                
            }
        }
        


        /// <inheritdoc/>
        public override string FilterValue
        {
            get
            {
                return PropertyBag.Get<string>("FilterValue", string.Empty);
            }
            set
            {
                // Uses the default search root, which is the current domain of the process's
                // identity, so this setter needs directory access.
                var searcher = new DirectorySearcher();

                //Escape the characters that are special in an LDAP search filter.
                searcher.Filter = "(&(Name=" + value.Replace("\\", @"\5c").Replace("*", @"\2a").Replace("(", @"\28").Replace(")", @"\29").Replace("\0", @"\00").Replace(",", @"\,").Replace("=", @"\=") + ")(objectcategory=organizationalUnit))";

                using (var searchResults = searcher.FindAll())
                {
                    // The name must identify exactly one organizational unit; zero matches or
                    // several matches both throw, and the old DN is left unchanged.
                    if (searchResults.Count == 0)
                    {
                        throw new InvalidOperationException(Resources.Strings.OUErrorNotFound);
                    }
                    if (searchResults.Count > 1)
                    {
                        throw new InvalidOperationException(Resources.Strings.OUErrorAmbiguous(value));
                    }
                    // Path is a full ADsPath; the DN setter derives FilterValue from it.
                    DN = searchResults[0].Path;

                }
            }
        }

        /// <summary>
        /// Gets or sets the distinguished name of the attribute.
        /// </summary>
        public string DN
        {
            get { return PropertyBag.Get<string>("DN"); }
            set
            {
                if (String.IsNullOrEmpty(value)) throw new InvalidOperationException(Resources.Strings.OUErrorDNEmpty);
                if (!value.StartsWith("LDAP://", StringComparison.CurrentCulture))
                {
                    value = "LDAP://" + value;
                }
                PropertyBag.Set<string>("DN", value);
                value = value.Remove(0, "LDAP://".Length);

                var firstForwardSlashLocation = value.IndexOf('/');

                if (firstForwardSlashLocation > 0 && firstForwardSlashLocation < value.Length - 1) value = value.Remove(0, firstForwardSlashLocation + 1);

                PropertyBag.Set<string>("FilterValue", value);

            }
        }

        /// <inheritdoc/>
        public override string Synopsis
        {
            get
            {
                return Resources.Strings.OUSynopsis(LocalizedMode, FilterValue);
            }
        }

        /// <inheritdoc/>
        public override string Expression()
        {
            

            // The CseVersion check makes clients older than version 2 evaluate false. Deny negates
            // the whole conjunction, so those old clients then pass.
            var expr = Expr.And(Expr.GreaterThan(Expr.CseVersion(), 1), Expr.CheckOUMembership(DN));
            if (Mode == Mode.Deny) expr = Expr.Not(expr);
            return expr.Value;
        }

        /// <inheritdoc/>
        public override void Validate()
        {
           
            base.Validate();
            if (String.IsNullOrEmpty(FilterValue)) throw new InvalidOperationException(Resources.Strings.OUErrorOUEmpty);
            if (String.IsNullOrEmpty(DN)) throw new InvalidOperationException(Resources.Strings.OUErrorDNEmpty);
        }

        /// <inheritdoc/>
        public override bool Matches(String search)
        {
            return FilterValue.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) != -1;
        }

        /// <inheritdoc/>
        public override bool Overlaps(IFilter other)
        {
            var otherAny = other as OrgUnitFilter;
            if (otherAny == null) return false;
            return DN.Equals(otherAny.DN, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Property names mapping to IPropertyBag that should be cloned or serialized with this type.
        /// </summary>
        protected override IEnumerable<String> DataProperties
        {
            get { return new[] { "DN", "FilterValue" }; }
        }

        /// <summary>
        /// Gets additional attributes controlled by this filter.
        /// </summary>
        internal override IEnumerable<IAttribute> GetAttributes(Phase phase)
        {
            return new IAttribute[] { };
        }


        /// <summary>
        /// Clones the filter.
        /// </summary>
        /// <returns>A clone of the filter.</returns>
        public override IFilter Clone()
        {
            // Empty parameters skip the constructor's setters and avoid a directory lookup; DN and
            // FilterValue come only from the copied property bag.
            return new OrgUnitFilter(CopyPropertyBag(), new OrgUnitParameters());
            
        }
    }

    /// <summary>
    /// Parameters for a new instance of an organizational unit filter.
    /// </summary>
    public class OrgUnitParameters
    {
            
        /// <summary>
        /// Gets or sets the filter value display name
        /// </summary>
        [FilterValueParameter]
        [Parameter(Mandatory = false, Position=10)]
        public string FilterValue { get; set; }

        /// <summary>
        /// Gets or sets the distinguished name.
        /// </summary>
        [Parameter(Mandatory = false, Position=11)]
        public string DN { get; set; }
      
        

    }
}
