/*
 * Root configuration section; its one required child is the cluster element, read through the
 * cluster property.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    public class SectionHandler : ConfigurationSection
    {
        [ConfigurationProperty(Constants.ClusterElementName, IsRequired = true)]
        public ClusterElement Cluster
        {
            // The "as" cast yields null if the stored value is not a ClusterElement.
            get { return this[Constants.ClusterElementName] as ClusterElement; }
            set { this[Constants.ClusterElementName] = value; }
        }
    }
}
