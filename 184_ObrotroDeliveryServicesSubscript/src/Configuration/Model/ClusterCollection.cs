using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    /// <summary>
    /// The remote clusters, keyed by name.
    /// </summary>
    [ConfigurationCollection(typeof(Cluster))]
    public class ClusterCollection : ConfigurationElementCollection<string, Cluster>
    {
    }
}
