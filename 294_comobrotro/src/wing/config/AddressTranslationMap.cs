/*
 * Translates internal service addresses to external ones through an ordered list of rules.
 * evaluate fills a missing port with the caller's default, takes the first rule whose internal
 * pattern matches, and builds the external address from that rule, keeping the internal host or
 * port wherever the rule leaves them unspecified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.types;

namespace com.obrotro.wing.config
{
    public class AddressTranslationMap : ConnectionRoute
    {
        public AddressTranslationMap()
        {
            Rules = new List<AddressTranslationRule>();
        }

        public List<AddressTranslationRule> Rules { get; private set; }

        /// <summary>
        /// Appends at the end, so the new rule is consulted after all existing ones and applies
        /// only to addresses none of them matched.
        /// </summary>
        public void AppendRule(AddressTranslationRule rule)
        {
            if (rule == null)
            {
                throw new ArgumentNullException("rule");
            }

            Rules.Add(rule);
        }

        /// <summary>
        /// Example: internal host srv with an unspecified port and defaultPort 80 is matched as
        /// srv:80. A rule mapping that to host gw with an unspecified port yields gw with
        /// internalAddr.Port as given, which is still unspecified. If no rule matches, the same
        /// internalAddr instance is returned.
        /// </summary>
        public ServiceAddress evaluate(ServiceAddress internalAddr, int defaultPort)
        {
            string internalHost = internalAddr.Host;
            int internalPort = GetPort(internalAddr.Port, defaultPort);

            ServiceAddress toMatch = new ServiceAddress(internalHost, internalPort);

            AddressTranslationRule matchingRule = Rules.FirstOrDefault(rule => rule.matches(toMatch));


            if (matchingRule != null)
            {
                //if this is a valid mapping, we must use the provided addresses if they are present;
                //if they are not present, we revert to the original address
                ServiceAddress externalAddr = matchingRule.ExternalAddress;

                string externalHost = GetHost(externalAddr.Host, internalAddr.Host);
                int externalPort = GetPort(externalAddr.Port, internalAddr.Port);

                return new ServiceAddress(externalHost, externalPort);
            }

            return internalAddr;
        }

        private static string GetHost(string hostOrWildcard, string defaultHost)
        {
            return hostOrWildcard != ServiceAddress.HOST_UNSPECIFIED
                ? hostOrWildcard
                : defaultHost;
        }

        private static int GetPort(int portOrWildcard, int defaultPort)
        {
            return portOrWildcard == ServiceAddress.PORT_UNSPECIFIED
                ? defaultPort
                : portOrWildcard;
        }
    }
}
