using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    /// <summary>
    /// The stores of a remote cluster, keyed by name.
    /// </summary>
    [ConfigurationCollection(typeof(Store))]
    public class StoreCollection : ConfigurationElementCollection<string, Store>
    {
    }
}
