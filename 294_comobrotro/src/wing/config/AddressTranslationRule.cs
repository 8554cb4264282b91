/*
 * Pairs an internal address pattern with the external address it translates to. matches treats an
 * unspecified host or port in the pattern as a wildcard, and AddressTranslationMap uses the
 * external address of the first rule that matches.
 */
using System;
using com.obrotro.wing.util;

namespace com.obrotro.wing.config
{
    using com.obrotro.wing.types;

    public class AddressTranslationRule
    {
        private ServiceAddress internalAddress;
        private ServiceAddress externalAddress;


        /// <summary>
        /// Both addresses are assigned through the properties, whose setters also refuse null, so
        /// neither field is ever null after construction; matches, Equals and GetHashCode depend on
        /// that.
        /// </summary>
        public AddressTranslationRule(ServiceAddress internalAddress, ServiceAddress externalAddress)
        {
            if (internalAddress == null)
            {
                throw new ArgumentNullException("internalAddress");
            }
            if (externalAddress == null)
            {
                throw new ArgumentException("externalAddress");
            }
            InternalAddress = internalAddress;
            ExternalAddress = externalAddress;
        }

        /// <summary>
        /// An unspecified host or port is a wildcard.
        /// </summary>
        public ServiceAddress InternalAddress
        {
            get { return this.internalAddress; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this.internalAddress = value;
            }
        }

        public ServiceAddress ExternalAddress
        {
            get { return this.externalAddress; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this.externalAddress = value;
            }
        }

        /// <summary>
        /// Test if the given input matches the rule.
        /// The host comparison is case-insensitive.
        /// </summary>
        public bool matches(ServiceAddress toTest)
        {
            // Example: a pattern with host web and an unspecified port matches WEB:80 and web:443
            // but not app:443; a pattern with both parts unspecified matches every address.
            bool portMatch = (internalAddress.Port == ServiceAddress.PORT_UNSPECIFIED
                || internalAddress.Port == toTest.Port);

            bool hostMatch = (internalAddress.Host == ServiceAddress.HOST_UNSPECIFIED
                || Strings.EqualsIgnoreCase(internalAddress.Host,
                    toTest.Host));

            return portMatch && hostMatch;
        }

        /// <summary>
        /// Equality covers both addresses, so two rules with the same pattern but different targets
        /// are distinct; GetHashCode XORs the same two fields.
        /// </summary>
        public override bool Equals(Object o)
        {
            AddressTranslationRule that = o as AddressTranslationRule;
            if (that == null)
            {
                return false;
            }

            return (internalAddress.Equals(that.internalAddress) && externalAddress.Equals(that.externalAddress));
        }

        public override int GetHashCode()
        {
            return internalAddress.GetHashCode() ^ externalAddress.GetHashCode();
        }
    }
}
