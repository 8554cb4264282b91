/*
 * WCF service contract between replication nodes. Through it a node hands out tenants, installed
 * feature classes, feature instances, certificates, framework properties and individual files, and
 * accepts requests to start updates on one or all servers and reports of sync progress.
 * UpdateConfiguration uses the Begin/End asynchronous pattern, and GetServiceState returns the
 * current synchronisation snapshot.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    [ServiceContract(Namespace = "http://localhost/Obrotro/DeliveryServices/ConfigurationReplication/")]
    public interface IConfigurationReplication
    {
        [OperationContract]
        string GetFeatureConfigurationFile(Guid instanceId); 

        [OperationContract]
        FrameworkTenantsInfo GetFrameworkTenants();

        [OperationContract]
        FeatureClassesInfo GetInstalledFeatureClasses();

        [OperationContract]
        FeatureInstancesInfo GetInstantiatedFeatureClasses();

        [OperationContract]
        void StartUpdateAllServers();

        [OperationContract]
        void ClearClusterMemberDetailsCache();

        [OperationContract]
        void StartUpdateServer(string clusterMemberHostname);

        /// <summary>
        /// With AsyncPattern set, WCF exposes the Begin/End pair as a single UpdateConfiguration
        /// operation. EndUpdateConfiguration has no attribute of its own and must be called with
        /// the IAsyncResult that Begin returned, to get the resulting UpdateStatus.
        /// </summary>
        [OperationContract(AsyncPattern=true)]
        IAsyncResult BeginUpdateConfiguration(Guid synchronisationVersion, string serverEndPoint, AsyncCallback callback, object state);
        UpdateStatus EndUpdateConfiguration(IAsyncResult asyncResult);

        [OperationContract]
        SynchronisationState GetServiceState();

        [OperationContract]
        string GetVersion();

        [OperationContract]
        CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints);

        [OperationContract]
        FrameworkLevelProperties GetFrameworkLevelProperies();

        [OperationContract]
        ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath);

        [OperationContract]
        ReplicationFileInfo GetReplicationFile(string file);

        /// <summary>
        /// Carries a status value together with an integer progress. The contract itself puts no
        /// range on progress.
        /// </summary>
        [OperationContract]
        void RemoteServerSyncNotify(UpdateStatus status, int progress);
    }
}
