using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.GroupPolicy.Filters.AttributeTypes;
using Obrotro.GroupPolicy.Filters.Resources;
using Obrotro.GroupPolicy.Filters.Views;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>
    ///     A filter for IP Address ranges
    /// </summary>
    [Filter(
        "ClientIP",
        typeof(OptionalStringParameters),
        typeof(ClientIPFilterEdit),
        typeof(ClientIPFilterEdit),
        "1.0",
        "P=XA;P=XD",
        Phase.User)]
    public sealed class ClientIPFilter : ValueBasedFilter
    {
        /// <summary>
        /// The value the evaluator reads and matches against Start and End; it must keep matching
        /// the name passed to RegistryAttributeType in GetAttributes.
        /// </summary>
        private const string RegistryValue = "ClientIP";

        /// <summary>
        ///     Storage for the starting value of the range.
        /// </summary>
        private byte[] Start
        {
            // Null until ValidateRange runs with saveValues set. A filter restored from storage
            // has only FilterValue, so Expression parses it again before it uses Start.
            get { return PropertyBag.Get<byte[]>("Start"); }
            set { PropertyBag.Set("Start", value); }
        }

        /// <summary>
        ///     Storage for the ending value of the range.
        /// </summary>
        private byte[] End
        {
            get { return PropertyBag.Get<byte[]>("End"); }
            set { PropertyBag.Set("End", value); }
        }

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of ClientIPFilter
        /// </summary>
        /// <param name="propertyBag">A bag of properties about the object.</param>
        /// <param name="parameters">Parameters.</param>
        public ClientIPFilter(
            TransactionalPropertyBag propertyBag,
            OptionalStringParameters parameters)
            : base(propertyBag)
        {
            // A null or empty value skips validation here, so a filter built without a value is
            // rejected later by Validate rather than by the constructor.
            if (!string.IsNullOrEmpty(parameters.FilterValue))
            {
                FilterValue = parameters.FilterValue;
            }
        }

        #endregion Constructors

        #region Filter Specific Properties

        /// <summary>
        ///     Gets or sets the IP address or ranges of IP addresses.
        /// </summary>
        /// <value>The IP address or range of IP addresses.</value>
        public override string FilterValue
        {
            get
            {
                return PropertyBag.Get<string>("FilterValue");
            }

            set
            {
                // Parsing comes before the store, so an invalid string throws and leaves both the
                // value and the old Start and End as they were.
                ValidateRange(value, true);
                PropertyBag.Set("FilterValue", value);
            }
        }

        #endregion

        /// <summary>
        ///     Validates the filter data.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            try
            {
                // This parses without saving, so Start and End stay as they were. ValidateRange
                // throws FormatException for badly formed numbers or addresses. It throws
                // ArgumentException for an empty or wrong-shaped value, and that is not converted
                // here.
                ValidateRange(FilterValue, false); // we don't want to save the parsed values
            }
            catch (FormatException e)
            {
                throw new InvalidOperationException(e.Message, e);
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
            get { return Strings.ClientIPSynopsis(LocalizedMode, FilterValue); }
        }

        /// <summary>
        ///     Returns a string representation of this filter that can be used in an SCE
        ///     expression.
        /// </summary>
        /// <returns>A string representation of this filter.</returns>
        public override string Expression()
        {
            ParseRestoredValue();

            Expr.FABoolean expr = Expr.And(
                Expr.RegistryValueExists(RegistryValue),
                Expr.IsIpInRange((Expr.FAString)Expr.RegistryValue(RegistryValue), (Expr.FAByteArray)Start, (Expr.FAByteArray)End));

            // Deny negates the whole condition, so an absent registry value counts as a match when
            // the mode is Deny.
            if (Mode == Mode.Deny)
            {
                expr = Expr.Not(expr);
            }

            return expr.Value;
        }

        /// <summary>
        ///     Returns a value indicating whether this matches the specified search criteria.
        /// </summary>
        /// <param name="search">Search criteria.</param>
        /// <returns>Whether this matches the search criteria</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override bool Matches(string search)
        {
            try
            {
                // The search text is parsed as a range through a throwaway filter. Any parse
                // failure falls back to a plain substring match on the stored text.
                ValueBasedFilter parsedSearch = new ClientIPFilter(new TransactionalPropertyBag(), new OptionalStringParameters());
                parsedSearch.FilterValue = search;
                return Overlaps(parsedSearch);
            }
            catch (Exception)
            {
                return FilterValue.Contains(search);
            }
        }

        /// <summary>
        /// Returns a value indicating whether this filter overlaps the other specified filter.
        /// </summary>
        /// <param name="other">The other filter.</param>
        /// <returns>Whether this filter overlaps the other specified filter.</returns>
        public override bool Overlaps(IFilter other)
        {
            ClientIPFilter o = other as ClientIPFilter;
            if (o == null)
            {
                return false;
            }

            ParseRestoredValue();
            o.ParseRestoredValue();
            return Contains(o.Start) || Contains(o.End) || o.Contains(Start);
        }

        /// <summary>
        /// Gets a collection of names of properties that make up this filter.
        /// </summary>
        /// <value>A collection of names of properties that make up this filter.</value>
        protected override IEnumerable<string> DataProperties
        {
            get { return new[] { "FilterValue" }; }
        }

        /// <summary>
        /// Returns a deep copy of this filter.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public override IFilter Clone()
        {
            // The constructor is given no FilterValue, so the copied bag is taken as it is and is
            // not validated again.
            return new ClientIPFilter(CopyPropertyBag(), new OptionalStringParameters());
        }

        /// <summary>
        ///     Returns a value indicating whether this filter contains the specified IP address.
        /// </summary>
        /// <param name="address">The IP address.</param>
        /// <returns>
        ///     Whether this filter contains the specified IP address.
        /// </returns>
        private bool Contains(byte[] address)
        {
            // Both comparisons are bytewise and big-endian. An IPv4 address never falls inside an
            // IPv6 range, and an IPv6 address never falls inside an IPv4 range, because the
            // lengths differ.
            return LessThanOrEqual(Start, address) && LessThanOrEqual(address, End);
        }

        /// <summary>
        /// A null Start means the filter was deserialized from its string alone. The parse here
        /// fills Start and End, and it throws if the stored string is no longer valid.
        /// </summary>
        private void ParseRestoredValue()
        {
            if (Start == null)
            {
                // We were deserialized and so the filter value was deserialized as just a string.
                // Parse it here to populate Start and End
                ValidateRange(FilterValue, true);
            }
        }

        /// <summary>
        ///     Validates the range, or single address, or address with a wildcard, or CIDR
        ///     address. If the string is valid, then the start and end properties are populated.
        /// </summary>
        /// <param name="range">The range or address in any supported format.</param>
        /// <param name="saveValues">whether the parsed result should be saved if validation succeeds</param>
        private void ValidateRange(string range, bool saveValues)
        {
            if (string.IsNullOrEmpty(range))
            {
                throw new ArgumentException(Strings.ClientIPErrorEmptyString);
            }

            byte[] start = null, end = null;
            try
            {
                // See if it's a CDIR mask
                int slash = range.IndexOf('/');
                if (slash != -1)
                {
                    int mask = Int32.Parse(range.Substring(slash + 1), CultureInfo.CurrentCulture);
                    start = ToBytes(range.Substring(0, slash));
                    // MaxValue is applied to the already-masked start, so the host bits come from
                    // zero, not from the address as typed.
                    start = MinValue(start, mask);
                    end = MaxValue(start, mask);
                    return;
                }

                // See if it's a straight IPv6 address (partials not supported with IPv6)
                if (range.Contains(':'))
                {
                    start = ToBytes(range);
                    end = start;
                    return;
                }

                // See if it's a range of addresses
                slash = range.IndexOf('-');
                if (slash != -1)
                {
                    string startAddress = range.Substring(0, slash);
                    string endAddress = range.Substring(slash + 1);
                    ValidateIPv4(startAddress, false);
                    ValidateIPv4(endAddress, false);
                    start = ToBytes(startAddress);
                    end = ToBytes(endAddress);
                    return;
                }

                ValidateIPv4(range, true);

                // See if we have a wildcard
                if (range.Contains('*'))
                {
                    start = ToBytes(range.Replace('*', '0'));
                    end = ToBytes(range.Replace("*", "255"));
                    return;
                }

                // It's just a straight IP address - single value.
                start = ToBytes(range);
                end = start;
            }
            finally
            {
                // Only save the parsed results if we were asked for it and the values
                // were computed above rather than indicating the string is invalid.
                if (saveValues && start != null && end != null)
                {
                    Start = start;
                    End = end;
                }
            }
        }

        /// <summary>
        ///     Validates a IPv4 string value.
        /// </summary>
        /// <param name="ip">The address value.</param>
        /// <param name="allowWildcard">Whether to allow a wildcard.</param>
        private static void ValidateIPv4(string ip, bool allowWildcard)
        {
            // The pattern has no anchors, so any string that contains four dotted groups passes.
            // IPAddress.Parse in ToBytes is the stricter check.
            string pattern = allowWildcard ? @"([0-9]{1,3}|\*)\.([0-9]{1,3}|\*)\.([0-9]{1,3}|\*)\.([0-9]{1,3}|\*)" : @"([0-9]{1,3})\.([0-9]{1,3})\.([0-9]{1,3})\.([0-9]{1,3})";
            Regex regex = new Regex(pattern);
            if (!regex.IsMatch(ip))
            {
                throw new ArgumentException(Strings.ClientIPErrorInvalid);
            }
        }

        /// <summary>
        ///     Converts the specified address to a byte array.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>The address components as a array of bytes.</returns>
        private static byte[] ToBytes(string address)
        {
            // IPAddress.Parse throws FormatException for bad input. IPv4 gives 4 bytes and IPv6
            // gives 16.
            return System.Net.IPAddress.Parse(address).GetAddressBytes();
        }

        /// <summary>
        ///     Given an address and mask, returns the lower value that is included in the CDIR
        ///     range.
        /// </summary>
        /// <param name="address">The starting IP address.</param>
        /// <param name="mask">The length of the mask.</param>
        /// <returns>The lower IP address that is included in the CDIR range.</returns>
        private static byte[] MinValue(byte[] address, int mask)
        {
            // Bytes before wholeBytes are kept, the partial byte keeps its top mask%8 bits, and
            // the rest become 0x00. With mask%8 = 0 the shift is 8, so the partial byte is cleared
            // as well.
            return Mask(address, mask / 8, b => b & ((0xff) << (8 - (mask % 8))), 0x00);
        }

        /// <summary>
        ///     Given an address and mask, returns the upper value that is included in the CDIR
        ///     range.
        /// </summary>
        /// <param name="address">The starting IP address.</param>
        /// <param name="mask">The length of the mask.</param>
        /// <returns>The higher IP address that is included in the CDIR range.</returns>
        private static byte[] MaxValue(byte[] address, int mask)
        {
            return Mask(address, mask / 8, b => b | ((0xff) >> (mask % 8)), 0xff);
        }

        /// <summary>
        ///     Applies a mask to an address
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="wholeBytes">The number of whole bytes that should be masked.</param>
        /// <param name="maskMiddle">
        ///     Function to generate the partial byte in the middle. Receives the input byte to be
        ///     masked and should return the desired value.
        /// </param>
        /// <param name="fill">The value to fill the remaining bytes with.</param>
        /// <returns>The masked address.</returns>
        private static byte[] Mask(byte[] address, int wholeBytes, Func<byte, int> maskMiddle, byte fill)
        {
            byte[] mask = new byte[address.Length];
            // A wholeBytes value larger than the address length, as from a /40 on IPv4, makes
            // Array.Copy throw ArgumentException.
            System.Array.Copy(address, mask, wholeBytes);
            if (wholeBytes < mask.Length)
            {
                mask[wholeBytes] = (byte)maskMiddle(address[wholeBytes]);
                for (int i = wholeBytes + 1; i < mask.Length; i++)
                {
                    mask[i] = fill;
                }
            }

            return mask;
        }

        /// <summary>
        ///     Returns a value indicating if the left hand side byte array is less than or equal
        ///     to the righ hand side value. Acceptable lengths are any length with the right hand
        ///     side being at least as long as the left hand side.
        /// </summary>
        /// <param name="lhs">The left hand side.</param>
        /// <param name="rhs">The right hand side.</param>
        /// <returns>Whether lhs is less than or equal to rhs.</returns>
        private static bool LessThanOrEqual(byte[] lhs, byte[] rhs)
        {
            // A shorter array never counts as less than or equal to a longer one, or the other way
            // round, so mixed IPv4 and IPv6 pairs always fail Contains.
            if (lhs.Length > rhs.Length)
            {
                return false;
            }

            if (rhs.Length < lhs.Length)
            {
                return true;
            }

            for (int i = 0; i < lhs.Length; i++)
            {
                if (lhs[i] != rhs[i])
                {
                    return lhs[i] < rhs[i];
                }
            }

            return true;
        }
    }
}
