/*
 * Defines a configuration section with three required attributes: whether subscriptions are on, a
 * factory name, and the key of a connection string. Each property reads and writes the section's
 * value bag through the base indexer, keyed by the private attribute-name constants, so the XML
 * attribute names are exactly those constant strings.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Configuration
{
    /// <summary>
    /// custom configuration section that used to load subscription info
    /// </summary>
    public class SubscriptionsConfiguration : ConfigurationSection
    {
        private const string EnabledAttribute = "enabled";
        private const string ConnectionStringKeyAttribute = "connectionStringKey";
        private const string FactoryNameAttribute = "factoryName";

        [ConfigurationProperty(EnabledAttribute, IsRequired = true)]
        public bool Enabled
        {
            get { return (bool) this[EnabledAttribute]; }
            set { this[EnabledAttribute] = value; }
        }

        [ConfigurationProperty(FactoryNameAttribute, IsRequired = true)]
        public string FactoryName
        {
            // The as cast gives null instead of throwing if the stored value is not a string.
            get { return this[FactoryNameAttribute] as string; }
            set { this[FactoryNameAttribute] = value; }
        }

        [ConfigurationProperty(ConnectionStringKeyAttribute, IsRequired = true, DefaultValue = "_")]
        public string ConnectionStringKey
        {
            get { return this[ConnectionStringKeyAttribute] as string; }
            set { this[ConnectionStringKeyAttribute] = value; }
        }
    }
}
