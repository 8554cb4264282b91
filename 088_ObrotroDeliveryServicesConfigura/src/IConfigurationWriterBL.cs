/*
 * Write side of configuration replication, implemented by ConfigurationWriterBL: installs feature
 * packages, removes instances by id, creates instances from their class information, and replaces
 * the data of existing instances.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    public interface IConfigurationWriterBL
    {
        void InstallFeatureClasses(string[] featurePackages);
        void RemoveFeatureInstances(Guid[] instances);
        void AddFeatureInstance(FeatureInstanceInfo instance, FeatureClassInfo featureClass);
        void AddFeatureInstances(List<FeatureInstanceInfo> instancesToCreate, List<FeatureClassInfo> featureClasses);
        void UpdateFeatureInstancesData(List<FeatureInstanceInfo> instancesToUpdate);
    }
}
