/*
 * Stores synchronisation data and per-cluster last-synchronised times in a replicated settings
 * store. Each value is serialised to XML together with a type string, so it can be turned back
 * into an object later. WriteData and ReadData wrap caller keys in a prefix. All cluster times
 * live in one list under a single fixed key, and that list is read, changed and written back
 * whole. Every write first looks up the key, then adds the entry if it is absent or updates it if
 * it is present.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers.ClusterStateData;
using ClusterSynchronisationState_v1 = Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers.ClusterStateData.ClusterSynchronisationState_v1;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    public class SynchronisationState
    {
        /// <summary>
        /// A single entry holds the list for every cluster, so setting the time for one cluster
        /// rewrites the stored times of all of them.
        /// </summary>
        public const string ClusterSyncData = "Cluster:::SyncState";

        /// <summary>
        /// For example, the key "abc" becomes "State:::abc", which keeps caller data apart from the
        /// cluster entry.
        /// </summary>
        public const string keyFormat = "State:::{0}";

        private readonly IReplicatedSettingsManager replicatedSettings;

        public SynchronisationState(IReplicatedSettingsManager settingsManager)
        {
            this.replicatedSettings = settingsManager;
        }

        /// <summary>
        /// Write off the data to be synchronised to disk.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        public void WriteData(string key, object data)
        {
            // This lookup decides between add and update, because the settings manager is called
            // differently for a new key and for an existing one.
            var dataToAdd = GetSettingData(string.Format(keyFormat, key));
            if (dataToAdd == null)
            {
                this.AddSettingData(string.Format(keyFormat, key), data);
            }
            else
            {
                this.UpdateSettingData(string.Format(keyFormat, key), data);
            }
        }

        /// <summary>
        /// Read off the synchronised data
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object ReadData(string key)
        {
            var dataToGet = GetSettingData(string.Format(keyFormat, key));
            // Returns null when the entry or either of its fields is missing. Otherwise the type
            // to create is resolved from the stored serializer string.
            if (dataToGet != null && dataToGet.PayloadData != null && dataToGet.PayloadSerializer != null)
            {
                return PayloadSerialization.DeserializeFromXml(dataToGet.PayloadData, dataToGet.PayloadSerializer);
            }
            return null;
        }

        public DateTime GetLastClusterSynchronisationTime(string clusterName)
        {
            // DateTime.MinValue is returned both when nothing has been stored yet and when the
            // named cluster has no entry.
            DateTime result = DateTime.MinValue;
            var dataToGet = GetSettingData(ClusterSyncData);

            if (dataToGet == null)
            {
                return result;
            }

            ClusterSynchronisationStates_v1 states =
                PayloadSerialization.DeserializeFromXml<ClusterSynchronisationStates_v1>(
                    dataToGet.PayloadData, dataToGet.PayloadSerializer);

            // Names are matched ignoring case, so "ClusterA" and "clustera" share one timestamp.
            ClusterSynchronisationState_v1 state = states.GetCluster(clusterName);
            if (state != null)
            {
                result = state.LastSynchronised;
            }

            return result;
        }

        public void SetLastClusterSynchronisationTime(string clusterName, DateTime lastSynchronised)
        {
            var dataToGet = GetSettingData(ClusterSyncData);
            ClusterSynchronisationStates_v1 states;
            bool addData = false;

            if (dataToGet == null)
            {
                // On the first write there is no stored list, so an empty one is created and later
                // added under the cluster key instead of updated.
                states = new ClusterSynchronisationStates_v1();
                addData = true;
            }
            else
            {
                states = PayloadSerialization.DeserializeFromXml<ClusterSynchronisationStates_v1>(
                    dataToGet.PayloadData, dataToGet.PayloadSerializer);
            }

            ClusterSynchronisationState_v1 state = states.GetCluster(clusterName);
            if (state == null)
            {
                // An unknown cluster is appended. A known one has its time overwritten in place,
                // and after either case the whole list is serialised again.
                states.Add(new ClusterSynchronisationState_v1()
                {
                    ClusterName = clusterName,
                    LastSynchronised = lastSynchronised
                });
            }
            else
            {
                state.LastSynchronised = lastSynchronised;
            }

            if (addData)
            {
                this.AddSettingData(ClusterSyncData, states);
            }
            else
            {
                this.UpdateSettingData(ClusterSyncData, states);
            }

            this.GetLastClusterSynchronisationTime(clusterName);
        }

        private SettingInfo GetSettingData(string key)
        {
            return this.replicatedSettings.GetSettingData(key);
        }

        private void AddSettingData(string keyName, Object objectData)
        {
            string serializer;

            // The serializer string is the type's full name plus its assembly name, and ReadData
            // and GetLastClusterSynchronisationTime later pass it to Type.GetType.
            string payloadData = PayloadSerialization.SerializeToXml(objectData, out serializer);

            SettingInfo objectToAdd = new SettingInfo()
                                          {
                                              PayloadData = payloadData,
                                              PayloadSerializer = serializer
                                          };
            this.replicatedSettings.AddSettingData(keyName, objectToAdd);
        }

        private void UpdateSettingData(string keyName, Object objectData)
        {
            string serializer;

            // Serialisation follows the same steps as AddSettingData. Only the settings manager
            // call that stores the result is different.
            string payloadData = PayloadSerialization.SerializeToXml(objectData, out serializer);

            SettingInfo objectToAdd = new SettingInfo()
                                          {
                                              PayloadData = payloadData,
                                              PayloadSerializer = serializer
                                          };
            this.replicatedSettings.UpdateSettingData(keyName, objectToAdd);
        }
    }
}
