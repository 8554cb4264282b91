/*
 * Root container for the configuration: a global section, a list of uniquely named MPS farm
 * configs, a DMZ connection routing policy and a client proxy policy. Each part starts as a new
 * empty instance and each setter rejects null, so none of the getters returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.obrotro.wing.config
{
    public sealed class Configuration
    {
        private GlobalConfiguration globalConfig = new GlobalConfiguration();
        private List<MPSFarmConfig> mpsFarms = new List<MPSFarmConfig>();
        private ConnectionRoutingPolicy dmzRoutingPolicy = new ConnectionRoutingPolicy();
        private ClientProxyPolicy clientProxyPolicy = new ClientProxyPolicy();

        public GlobalConfiguration GlobalConfig
        {
            get { return this.globalConfig; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentException("Global Configuration must be non-null");
                }
                this.globalConfig = value;
            }
        }

        /// <summary>
        /// Assigning a new list checks it for repeated names by grouping on Name. For example,
        /// names a, b, a form a group of two, which throws ArgumentOutOfRangeException and keeps
        /// the old list. The list is kept by reference, so later changes made directly to it are
        /// not checked.
        /// </summary>
        public List<MPSFarmConfig> MPSFarmConfigs
        {
            get { return this.mpsFarms; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                //ensure no duplicate names available
                bool hasDuplicates =
                    value.GroupBy(m => m.Name).Any(group => group.Count() > 1);
                if (hasDuplicates)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.mpsFarms = value;
            }
        }

        /// <summary>
        /// Rejects a config whose Name equals one already in the list, so names stay unique when
        /// farms are added one at a time.
        /// </summary>
        public void AddMPSFarmConfig(MPSFarmConfig config)
        {
            if (config == null)
            {
                throw new ArgumentException("Farm configs must be non-null");
            }

            if (mpsFarms.Any(farm => farm.Name == config.Name))
            {
                throw new ArgumentException("Farm config names must be unique");
            }

            mpsFarms.Add(config);
        }

        public ConnectionRoutingPolicy DMZRoutingPolicy
        {
            get { return this.dmzRoutingPolicy; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentException("DMZ Routing Policy must be non-null");
                }
                this.dmzRoutingPolicy = value;
            }
        }

        public ClientProxyPolicy ClientProxyPolicy
        {
            get { return this.clientProxyPolicy; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("Client Proxy Policy must be non-null");
                }
                this.clientProxyPolicy = value;
            }
        }
    }
}
