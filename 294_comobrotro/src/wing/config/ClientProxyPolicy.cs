/*
 * Chooses a proxy specification for an address: the first non-null rule whose condition matches
 * wins, and when none matches, Default is returned, which starts as an AUTO proxy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.types;

namespace com.obrotro.wing.config
{
    public sealed class ClientProxyPolicy
    {
        private ProxySpecification defaultProxySpec = new SimpleProxySpecification(ProxyType.AUTO);

        public List<ClientProxyRule> Rules{ get; private set;}

        public ClientProxyPolicy()
        {
            this.Rules = new List<ClientProxyRule>();
        }

        public ProxySpecification Default
        {
            get { return this.defaultProxySpec; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("default must be non-null");
                }
                this.defaultProxySpec = value;
            }
        }

        /// <summary>
        /// Rule order is priority order, and null entries in Rules are skipped. Default and every
        /// rule's Result refuse null, so this never returns null.
        /// </summary>
        public ProxySpecification Evaluate(string address)
        {
            ClientProxyRule match = Rules.FirstOrDefault(
                rule => (rule != null) && rule.matches(address));

            if (match == null)
            {
                return this.Default;
            }

            return match.Result;
        }
    }
}
