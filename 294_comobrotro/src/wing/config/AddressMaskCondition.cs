/*
 * Implements AddressCondition as an IPv4 subnet test: an address matches when it and the stored
 * subnet compare equal after both go through the same mask call.
 */
using System;

using com.obrotro.wing.types;

namespace com.obrotro.wing.config
{
    public sealed class AddressMaskCondition : AddressCondition
    {
        private readonly IPv4Address subnet;
        private readonly IPv4Address mask;

        /// <summary>
        /// Both arguments are required, so test, ToString, Equals and GetHashCode use them without
        /// null checks.
        /// </summary>
        public AddressMaskCondition(IPv4Address subnet, IPv4Address mask)
        {
            if (subnet == null)
            {
                throw new ArgumentNullException("subnet");
            }
            if (mask == null)
            {
                throw new ArgumentNullException("mask");
            }
            this.subnet = subnet;
            this.mask = mask;
        }

        /// <summary>
        /// Returns false for null input and for any string that the IPv4Address constructor or the
        /// mask call rejects with ArgumentException; other exceptions propagate to the caller.
        /// </summary>
        public bool test(string address)
        {
            if (address == null)
            {
                return false;
            }
            try
            {
                IPv4Address inputMasked = new IPv4Address(address).mask(mask);
                IPv4Address subnetMasked = subnet.mask(mask);

                return inputMasked.Equals(subnetMasked);
            }
            catch (ArgumentException)
            {
                // invalid IPv4Address received as input
            }
            return false;
        }

        public override string ToString()
        {
            return subnet + "/" + mask;
        }

        public override bool Equals(Object o)
        {
            AddressMaskCondition that = o as AddressMaskCondition;
            return that != null && subnet.Equals(that.subnet) && mask.Equals(that.mask);
        }

        /// <summary>
        /// XOR of the two field hashes, consistent with Equals, which compares the same two fields.
        /// </summary>
        public override int GetHashCode()
        {
            return subnet.GetHashCode() ^ mask.GetHashCode();
        }
    }
}
