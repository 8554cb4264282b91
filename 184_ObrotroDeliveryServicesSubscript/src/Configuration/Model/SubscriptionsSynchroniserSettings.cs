/*
 * Binds the synchroniser's configuration section and offers shortcuts into it. Only the local
 * cluster element is required; the service name has a default, and the remote clusters and run
 * schedule collections may be left out. DictionarySettings and LocalClusterNotificationSettings
 * reach through LocalCluster into its data store and notification elements. Clusters and
 * RunSchedule give the entries of their collections.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    /// <summary>
    /// The subscriptions synchroniser's section: the service control that hosts it, the local cluster's
    /// data store and notification mesh, the remote clusters whose stores it copies, and its run schedule.
    /// </summary>
    public class SubscriptionsSynchroniserSettings : ConfigurationSection
    {
        private const string ServiceNamePropertyName = "serviceName";
        private const string LocalClusterPropertyName = "localCluster";
        private const string ClustersPropertyName = "clusters";
        private const string RunSchedulePropertyName = "runSchedule";

        [ConfigurationProperty(ServiceNamePropertyName, IsRequired = false, DefaultValue = "subscriptionsSynchroniserService")]
        public string ServiceName
        {
            get { return (string)this[ServiceNamePropertyName]; }
            set { this[ServiceNamePropertyName] = value; }
        }

        [ConfigurationProperty(LocalClusterPropertyName, IsRequired = true)]
        public LocalClusterElement LocalCluster
        {
            get { return (LocalClusterElement)this[LocalClusterPropertyName]; }
        }

        [ConfigurationProperty(ClustersPropertyName, IsRequired = false)]
        public ClusterCollection ClusterElements
        {
            get { return (ClusterCollection)this[ClustersPropertyName]; }
        }

        [ConfigurationProperty(RunSchedulePropertyName, IsRequired = false)]
        public ScheduleCollection RunScheduleElements
        {
            get { return (ScheduleCollection)this[RunSchedulePropertyName]; }
        }

        /// <summary>
        /// The property path has no null checks: nested ConfigurationElement properties return an
        /// instance even when the element is missing from the file.
        /// </summary>
        public PersistentDictionarySettings DictionarySettings
        {
            get { return LocalCluster.DataStore.PersistentDictionarySettings; }
        }

        public ReplicationSettings LocalClusterNotificationSettings
        {
            get { return LocalCluster.Notification.ReplicationSettings; }
        }

        public IEnumerable<Cluster> Clusters
        {
            get { return ClusterElements.Entries(); }
        }

        public List<Schedule> RunSchedule
        {
            // ToList makes a new list on each read, so adding to or removing from the returned
            // list leaves the configuration unchanged.
            get { return RunScheduleElements.Entries().ToList(); }
        }
    }
}
