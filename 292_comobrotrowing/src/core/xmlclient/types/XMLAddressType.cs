using System;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.types
{
    /// <summary>
    /// Address types as appearing in XML documents.
    ///
    /// Since we cannot assume the compiler can map a string to an enum of the same name
    /// (meaning we're locked withe a naming conventions), it is represented here as a string-carrying class.
    /// </summary>
    public sealed class XMLAddressType
    {
        /// <summary>
        /// The constructor is private, so these are the only instances, and values from parse or
        /// convert can be compared by reference.
        /// </summary>
        public static readonly XMLAddressType DNS = new XMLAddressType("dns");
        public static readonly XMLAddressType DNS_PORT = new XMLAddressType("dns-port");
        public static readonly XMLAddressType IPv4 = new XMLAddressType("dot");
        public static readonly XMLAddressType IPv4_PORT = new XMLAddressType("dot-port");
        public static readonly XMLAddressType PORT = new XMLAddressType("port");
        public static readonly XMLAddressType URI = new XMLAddressType("uri");

        private string type;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">The XML type string.</param>
        private XMLAddressType(String type)
        {
            this.type = type;
        }

        /// <returns>a human-readable representation of this address type, which is the XML-compatible form.</returns>
        public override String ToString()
        {
            return type;
        }

        /// <summary>
        /// Convert a string representation of an address type to an XMLAddressType object.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <returns>The address type object representing the same address type as the string, or null.</returns>
        public static XMLAddressType parse(String value)
        {
            XMLAddressType ret = null;
            // Matching is exact and case-sensitive. "DNS", any unknown text, or null all give
            // null.
            if ("dns".Equals(value)) ret = DNS;
            else if ("dns-port".Equals(value)) ret = DNS_PORT;
            else if ("dot".Equals(value)) ret = IPv4;
            else if ("dot-port".Equals(value)) ret = IPv4_PORT;
            else if ("port".Equals(value)) ret = PORT;
            else if ("uri".Equals(value)) ret = URI;
            return ret;
        }

        public static XMLAddressType convert(AddressType src)
        {
            XMLAddressType ret = null;
            if (src == AddressType.DNS)
            {
                ret = DNS;
            }
            else if (src == AddressType.IPv4 || src == AddressType.IPv6)
            {
                // IPv6 sources get the same "dot" type as IPv4. Any other source type returns
                // null.
                ret = IPv4;
            }
            return ret;
        }
    }
}
