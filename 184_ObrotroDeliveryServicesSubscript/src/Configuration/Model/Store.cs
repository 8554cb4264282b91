using System.Configuration;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    /// <summary>
    /// A store (by its friendly name) whose subscriptions are copied from a remote cluster.
    /// </summary>
    public class Store : ConfigurationElement
    {
        private const string NamePropertyName = "name";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }
    }
}
