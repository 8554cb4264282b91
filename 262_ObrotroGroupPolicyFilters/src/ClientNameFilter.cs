using System.Collections.Generic;
using System.Linq;
using Obrotro.GroupPolicy.Filters.AttributeTypes;
using Obrotro.GroupPolicy.Filters.Resources;
using Obrotro.GroupPolicy.Filters.Views;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>
    ///     A filter based on machine's device name
    /// </summary>
    [Filter(
        "ClientName",
        typeof(OptionalStringParameters),
        typeof(ClientNameFilterEdit),
        typeof(ClientNameFilterEdit),
        "1.0",
        "P=XA;P=XD",
        Phase.User)]
    public class ClientNameFilter : ValueBasedFilter
    {
        /// <summary>
        /// This is the registry value the device name is read from on the client. It must match the
        /// attribute declared in GetAttributes.
        /// </summary>
        private const string RegistryValue = "ClientName";

        /// <summary>
        ///     Initializes a new instance of the <see cref="ClientNameFilter"/> class.
        /// </summary>
        /// <param name="propertyBag">A bag of properties about the object.</param>
        /// <param name="parameters">The optional parameters.</param>
        public ClientNameFilter(TransactionalPropertyBag propertyBag, OptionalStringParameters parameters)
            : base(propertyBag)
        {
            if (!string.IsNullOrEmpty(parameters.FilterValue))
            {
                // This writes to the bag directly and skips ValidateClientName, so the value is
                // only checked when Validate is called.
                PropertyBag.Set("FilterValue", parameters.FilterValue);
            }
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
            get { return Strings.ClientNameSynopsis(LocalizedMode, FilterValue); }
        }

        #region Filter Specific Properties

        /// <summary>
        ///     Gets or sets the client name filter value. This can include wildcards in
        ///     addition to full name matching.
        /// </summary>
        /// <value>The filter value.</value>
        public override string FilterValue
        {
            get { return PropertyBag.Get<string>("FilterValue"); }
            set
            {
                ValidateClientName(value);
                PropertyBag.Set("FilterValue", value);
            }
        }

        #endregion

        /// <summary>
        ///     Provides a string representation of this filter that can be used in a SCE
        ///     expression.
        /// </summary>
        /// <returns>A string representation of this filter.</returns>
        public override string Expression()
        {
            Expr.FABoolean expr = Expr.And(
                Expr.RegistryValueExists(RegistryValue),
                Expr.WildcardMatch((Expr.FAString)FilterValue, (Expr.FAString)Expr.RegistryValue(RegistryValue)));

            if (Mode == Mode.Deny)
            {
                expr = Expr.Not(expr);
            }

            return expr.Value;
        }

        /// <summary>
        ///     Validates the filter data. Throws if the filter is invalid.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            ValidateClientName(FilterValue);
        }

        /// <summary>
        ///     Validates a client name.
        /// </summary>
        /// <param name="clientName">Name of the client.</param>
        private static void ValidateClientName(string clientName)
        {
            if (string.IsNullOrEmpty(clientName))
            {
                throw new System.InvalidOperationException(Strings.ClientNameErrorEmptyName);
            }

            // The localized resource can widen the allowed set for each language. Letters and
            // digits are decided by char.IsLetterOrDigit, so non-Latin letters are accepted.
            string langValidChars = Strings.ClientNameValidCharacters;
            const string validChars = "~!@#$%^&=+-_{}`'*?";
            IEnumerable<char> invalidChars =
                clientName.Where(c => !char.IsLetterOrDigit(c)).Where(c => validChars.IndexOf(c) == -1).Where(
                    c => langValidChars.IndexOf(c) == -1);

            if (invalidChars.Any())
            {
                throw new System.InvalidOperationException(Strings.ClientNameErrorInvalidName);
            }
        }

        /// <summary>
        /// Returns a deep copy of this filter.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public override IFilter Clone()
        {
            return new ClientNameFilter(CopyPropertyBag(), new OptionalStringParameters());
        }

        /// <summary>
        /// Returns a value indicating whether this matches the specified search criteria.
        /// </summary>
        /// <param name="search">Search criteria.</param>
        /// <returns>Whether this matches the search criteria</returns>
        public override bool Matches(string search)
        {
            // This is a case-sensitive substring test, and wildcards are not expanded. Overlaps
            // therefore only finds one pattern written inside another.
            return FilterValue.Contains(search);
        }

        /// <summary>
        /// Returns a value indicating whether this filter overlaps the other specified filter.
        /// </summary>
        /// <param name="other">The other filter.</param>
        /// <returns>Whether this filter overlaps the other specified filter.</returns>
        public override bool Overlaps(IFilter other)
        {
            ClientNameFilter o = other as ClientNameFilter;
            if (o == null)
            {
                return false;
            }

            return Matches(o.FilterValue);
        }

        /// <summary>
        /// Gets a collection of names of properties that make up this filter.
        /// </summary>
        /// <value>A collection of names of properties that make up this filter.</value>
        protected override IEnumerable<string> DataProperties
        {
            get { return new[] { "FilterValue" }; }
        }
    }
}
