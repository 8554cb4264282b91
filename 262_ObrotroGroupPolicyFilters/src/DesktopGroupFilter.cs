using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Filters.AttributeTypes;
using Obrotro.GroupPolicy.Filters.Resources;
using Obrotro.GroupPolicy.Filters.Views;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>
    /// A filter based on the RalveVan delivery group
    /// </summary>
    [Filter(
        "DesktopGroup",
        typeof(RalveVanFilterParameters),
        typeof(DesktopGroupFilterEdit),
        typeof(DesktopGroupFilterEdit),
        "1.0",
        "P=XD",
        Phase.Computer,
        Phase.User)]
    public class DesktopGroupFilter : RalveVanFilterBase
    {
        private const string RegistryValue = "DesktopGroup";

        /// <summary>
        ///     Initializes a new instance of the <see cref="DesktopGroupFilter"/> class.
        /// </summary>
        /// <param name="propertyBag">A bag of properties about the object.</param>
        /// <param name="parameters">The parameters.</param>
        public DesktopGroupFilter(TransactionalPropertyBag propertyBag, RalveVanFilterParameters parameters)
            : base(propertyBag, parameters)
        {
        }

        internal DesktopGroupFilter(TransactionalPropertyBag propertyBag)
            : base(propertyBag)
        {
        }

        internal override IEnumerable<IAttribute> GetAttributes(Phase phase)
        {
            return new[] { new RegistryAttributeType(phase, RegistryValue) };
        }

        /// <summary>
        /// Gets a short human-readable summary of the filter.
        /// </summary>
        /// <value>A short human-readable synopsis for this filter.</value>
        public override string Synopsis
        {
            get { return Strings.DesktopGroupSynopsis(LocalizedMode, FilterValue); }
        }

        /// <summary>
        ///     Returns a string representation of this filter that can be used in a SCE
        ///     expression.
        /// </summary>
        /// <returns>A string representation of this filter.</returns>
        public override string Expression()
        {
            Expr.FABoolean expr = Expr.And(
                Expr.RegistryValueExists(RegistryValue),
                Expr.Equal((Expr.FAString)Uuid.ToString("D"), (Expr.FAString)Expr.RegistryValue(RegistryValue)));

            if (Mode == Mode.Deny)
            {
                expr = Expr.Not(expr);
            }

            return expr.Value;
        }

        /// <summary>
        /// Returns a deep copy of this filter.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public override IFilter Clone()
        {
            // This uses the constructor that only takes the bag, so cloning never calls PowerShell
            // for a name or UUID lookup.
            return new DesktopGroupFilter(CopyPropertyBag());
        }

        /// <summary>
        ///     Gets the name of the cmdlet to lookup the type of object in question.
        /// </summary>
        /// <value>The name of cmdlet to convert between name and UUID.</value>
        protected override string CmdletName
        {
            get { return Cmdlet; }
        }

        /// <summary>
        ///     Gets the name of the cmdlet naming parameter.
        /// </summary>
        /// <value>The name of cmdlet naming parameter to convert between name and UUID.</value>
        protected override string CmdletNameParameter
        {
            get { return NameParameter; }
        }

        /// <summary>
        /// Returns a string that identifies an object which has been deleted/removed or can no longer found.
        /// </summary>
        /// <param name="uuid">The uuid.</param>
        /// <returns>A string representing the deleted object.</returns>
        protected override string UnknownUuidName(Guid uuid)
        {
            // An empty format string is treated the same as "D", the hyphenated form.
            return Strings.DesktopGroupUnknown(uuid.ToString(string.Empty));
        }

        /// <summary>
        /// Validates the filter data. Throws if the filter is invalid.
        /// </summary>
        public override void Validate()
        {
            // The empty name is checked before the base Uuid check so the user sees the error
            // about the group, not the generic invalid-UUID message.
            if (string.IsNullOrEmpty(FilterValue))
            {
                throw new InvalidOperationException(Strings.DesktopGroupErrorGroupEmpty);
            }

            base.Validate();
        }

        /// <summary>
        /// Reads all groups.
        /// </summary>
        /// <param name="address">The administrative address.</param>
        /// <param name="version">The administrative version.</param>
        /// <returns>The map of groups with UUID and names.</returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static IDictionary<Guid, string> ReadAllGroups(string address, string version)
        {
            return ReadAllObjects(address, version, Cmdlet, NameParameter);
        }

        private const string Cmdlet = "Get-BrokerDesktopGroup";
        private const string NameParameter = "Name";
    }
}
