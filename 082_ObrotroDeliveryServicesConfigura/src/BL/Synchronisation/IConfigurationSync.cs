/*
 * Declares the steps that apply replicated configuration to the local server: tenants, feature
 * classes, instances, groups, application pools, certificates, framework properties and files.
 * Several parameters use the types that IServerConfiguration returns (FrameworkTenantsInfo,
 * FeatureClassesInfo, FeatureInstancesInfo, CertificatesInfo, FrameworkLevelProperties), so
 * results read from one server can be passed straight in here.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Configuration;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework;

using Obrotro.DeliveryServices.ConfigurationReplication.BL;
using System.Security.Cryptography.X509Certificates;


namespace Obrotro.DeliveryServices.ConfigurationReplication.BL.Synchronisation
{
    public interface IConfigurationSync
    {
        void SynchroniseTenants(FrameworkTenantsInfo tenants);
        /// <summary>
        /// Returns an int. SynchroniseInstances below returns a list of Guids instead.
        /// </summary>
        int SynchroniseFeatures(FeatureClassesInfo classes);
        List<Guid> SynchroniseInstances(FeatureInstancesInfo instances);
        void StartApplicationPools();
        void SynchroniseGroups(FeatureClassesInfo classes);
        void SynchroniseConfigurationFiles(Guid instanceId, string configFile);
        string GetLocalConfigurationFileHash(Guid instanceId);
        void SynchroniseCertificates(CertificatesInfo certificatesInfo);
        void SynchroniseFrameworkProperties(FrameworkLevelProperties frameworkProperties);
        /// <summary>
        /// The caller supplies both the newFiles and deletedFiles collections. This method also
        /// returns a string, while the ad hoc directory variant below returns nothing and
        /// additionally takes the remote file list.
        /// </summary>
        string DetermineInstanceFilesToSynchronise(FeatureInstanceInfo instance, 
                                                  ReplicationFileInfos newFiles, 
                                                  ReplicationFileInfos deletedFiles);
        void DetermineAdhocDirectoryFilesToSynchronise(string directory,
                                                       List<ReplicationFileInfo> remoteFiles,
                                                       ReplicationFileInfos newFiles, 
                                                       ReplicationFileInfos deletedFiles);
        /// <summary>
        /// Both instance-file methods take a deploy location and the feature class type Guid along
        /// with the file data.
        /// </summary>
        void SynchroniseUpdatedInstanceFile(string deployLocation, ReplicationFileInfo updatedFile, Guid featureClassType);
        void SynchroniseDeletedInstanceFiles(string deployLocation, ReplicationFileInfos deletedFiles, Guid featureClassType);
        /// <summary>
        /// Unlike the instance-file methods above, the replicated-folder methods take only the file
        /// data, with no deploy location or feature class.
        /// </summary>
        void SynchroniseReplicatedFolderFile(ReplicationFileInfo fileData);
        void SynchroniseDeletedReplicatedFolderFiles(ReplicationFileInfos deletedFiles);
}
}
