/*
 * Maps one cluster element of the synchroniser's configuration to typed properties, each read and
 * written through the ConfigurationElement indexer under its attribute-name constant. The name is
 * the collection key and the address is required. The enabled flag, the authentication mode and
 * the three timeouts fall back to defaults when absent. The cluster's stores are a nested
 * collection, exposed both raw and as the enumeration that GetStore searches.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    /// <summary>
    /// A remote cluster (server group) whose stores' subscriptions are copied: its synchroniser's
    /// host and port, how to connect, and the stores to copy.
    /// </summary>
    public class Cluster : ConfigurationElement
    {
        /// <summary>
        /// Each constant appears both in a ConfigurationProperty attribute and in the matching
        /// indexer call, so changing one without the other breaks that property.
        /// </summary>
        private const string NamePropertyName = "name";
        private const string AddressPropertyName = "address";
        private const string EnabledPropertyName = "enabled";
        private const string AuthenticationModePropertyName = "authenticationMode";
        private const string OpenTimeoutPropertyName = "openTimeout";
        private const string CloseTimeoutPropertyName = "closeTimeout";
        private const string SendTimeoutPropertyName = "sendTimeout";
        private const string StoresPropertyName = "stores";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(AddressPropertyName, IsRequired = true)]
        public string ClusterAddress
        {
            get { return (string)this[AddressPropertyName]; }
            set { this[AddressPropertyName] = value; }
        }

        /// <summary>
        /// A cluster without this attribute counts as enabled.
        /// </summary>
        [ConfigurationProperty(EnabledPropertyName, IsRequired = false, DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this[EnabledPropertyName]; }
            set { this[EnabledPropertyName] = value; }
        }

        [ConfigurationProperty(AuthenticationModePropertyName, IsRequired = false, DefaultValue = AuthenticationMode.windows)]
        public AuthenticationMode AuthenticationMode
        {
            get { return (AuthenticationMode)this[AuthenticationModePropertyName]; }
            set { this[AuthenticationModePropertyName] = value; }
        }

        /// <summary>
        /// The default strings are converted to TimeSpan when read: one minute for opening and for
        /// closing, ten minutes for sending.
        /// </summary>
        [ConfigurationProperty(OpenTimeoutPropertyName, IsRequired = false, DefaultValue = "00:01:00")]
        public TimeSpan OpenTimeout
        {
            get { return (TimeSpan)this[OpenTimeoutPropertyName]; }
            set { this[OpenTimeoutPropertyName] = value; }
        }

        [ConfigurationProperty(CloseTimeoutPropertyName, IsRequired = false, DefaultValue = "00:01:00")]
        public TimeSpan CloseTimeout
        {
            get { return (TimeSpan)this[CloseTimeoutPropertyName]; }
            set { this[CloseTimeoutPropertyName] = value; }
        }

        [ConfigurationProperty(SendTimeoutPropertyName, IsRequired = false, DefaultValue = "00:10:00")]
        public TimeSpan SendTimeout
        {
            get { return (TimeSpan)this[SendTimeoutPropertyName]; }
            set { this[SendTimeoutPropertyName] = value; }
        }

        [ConfigurationProperty(StoresPropertyName, IsRequired = false)]
        public StoreCollection StoreElements
        {
            // No setter, as for any nested element: the configuration system supplies the
            // collection, and it is empty when the stores element is absent.
            get { return (StoreCollection)this[StoresPropertyName]; }
        }

        public IEnumerable<Store> Stores
        {
            get { return StoreElements.Entries(); }
        }

        /// <summary>
        /// The store of that name (names compare ignoring case), or null when the cluster has none.
        /// </summary>
        public Store GetStore(string name)
        {
            foreach (Store store in Stores)
            {
                // Case is compared without culture rules, so a store configured as Sales matches a
                // lookup for SALES. The first match in enumeration order is returned.
                if (string.Equals(store.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return store;
                }
            }
            return null;
        }
    }
}
