/*
 * Snapshot of a feature instance for transfer. The constructor that takes an IFeatureInstance
 * copies its ids, class type, deployed flag, dependencies and data dictionaries, and works out
 * IsService and ServiceName from the read-only data. The parameterless constructor instead creates
 * empty read-only and parameter dictionaries and an empty replicated file list, and leaves Data
 * null. Neither constructor sets ConfigurationFileHashCode.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{


    public class FeatureInstancesInfo : List<FeatureInstanceInfo>
    {
        public FeatureInstancesInfo()
        {
        }
    }

    public class FeatureInstanceInfo
    {
        private const string ReadOnlyServiceNameKey = "IsService";
        private const string ReadOnlyWindowsServiceNameKey = "WindowsServiceName";


        public FeatureInstanceInfo()
        {
            ReadOnlyData = new Dictionary<string, string>();
            ParameterData = new Dictionary<string, string>();
            ReplicatedFileData = new ReplicationFileInfos();
        }

        public FeatureInstanceInfo(IFeatureInstance featureInstance)
        {
            // Data keeps the reference the source returns. ReadOnlyData and ParameterData are
            // copied into new dictionaries, so later changes to the source's copies of those two
            // do not show up here.
            Data = featureInstance.Data;
            ReadOnlyData = new Dictionary<string, string>(featureInstance.ReadOnlyData);
            ParameterData = new Dictionary<string, string>(featureInstance.ParameterData);
            Id = featureInstance.Id;
            ParentInstance = featureInstance.ParentInstance;
            ClassType = featureInstance.ClassType;
            IsDeployed = featureInstance.IsDeployed;
            // The cast throws InvalidCastException unless the object is a List<FeatureDependency>.
            // A null value passes through as null.
            AdditionalInstanceDependencies = (List<FeatureDependency>)featureInstance.AdditionalInstanceDependencies;

            // The key "IsService" must hold "True" compared case-insensitively, so "true" or
            // "TRUE" also match. In that case the key "WindowsServiceName" must also exist, or the
            // indexer throws KeyNotFoundException.
            if (featureInstance.ReadOnlyData.ContainsKey(ReadOnlyServiceNameKey) &&
                featureInstance.ReadOnlyData[ReadOnlyServiceNameKey].Equals(bool.TrueString,  StringComparison.OrdinalIgnoreCase))
            {
                IsService = true;
                ServiceName = featureInstance.ReadOnlyData[ReadOnlyWindowsServiceNameKey];
            }
        }

        public List<FeatureDependency> AdditionalInstanceDependencies { get; set; }

        public bool IsDeployed { get; set; }

        public Guid Id { get; set; }

        public Guid ParentInstance { get; set; }

        public Dictionary<string, string> Data { get; set; }

        public Dictionary<string, string> ReadOnlyData { get; set; }

        public Dictionary<string, string> ParameterData { get; set; }

        public Guid ClassType { get; set; }

        public string ConfigurationFileHashCode { get; set; }

        /// <summary>
        /// Remains null when the instance is built from an IFeatureInstance.
        /// </summary>
        public ReplicationFileInfos ReplicatedFileData { get; set; }

        public bool IsService { get; set; }
        public string ServiceName { get; set; }
    }
}
