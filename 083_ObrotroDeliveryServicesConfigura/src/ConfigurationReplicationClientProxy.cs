using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy
{
    /// <summary>
    /// Every operation forwards to the WCF channel of ClientBase, so faults and timeouts from the
    /// service surface to the caller unchanged. A faulted instance has to be replaced, not reused.
    /// </summary>
    public class ConfigurationReplicationClientProxy :
        ClientBase<IConfigurationReplication>,
        IConfigurationReplication
    {
        #region Constructor


        /// <summary>
        /// Uses the endpoint from the application configuration, so none of the quota or timeout
        /// tuning in the other constructor applies here.
        /// </summary>
        public ConfigurationReplicationClientProxy()
        {
        }

        /// <summary>
        /// The binding is changed in place after the base constructor has received it, so a binding
        /// object shared with other clients gets the same limits.
        /// </summary>
        public ConfigurationReplicationClientProxy(System.ServiceModel.Channels.Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
            // Each binding type is matched separately because ReaderQuotas and
            // MaxReceivedMessageSize are not on the Binding base class. A type not listed keeps
            // its default limits.
            if (binding is BasicHttpBinding)
            {
                (binding as BasicHttpBinding).ReaderQuotas.MaxStringContentLength = int.MaxValue;
                (binding as BasicHttpBinding).MaxReceivedMessageSize = Int32.MaxValue;
                (binding as BasicHttpBinding).ReaderQuotas.MaxArrayLength = int.MaxValue;
                (binding as BasicHttpBinding).MessageEncoding = WSMessageEncoding.Mtom;
            }
            else if (binding is WSHttpBinding)
            {
                (binding as WSHttpBinding).ReaderQuotas.MaxStringContentLength = int.MaxValue;
                (binding as WSHttpBinding).MaxReceivedMessageSize = Int32.MaxValue;
                (binding as WSHttpBinding).MessageEncoding = WSMessageEncoding.Mtom;
                (binding as WSHttpBinding).ReaderQuotas.MaxArrayLength = int.MaxValue;
                (binding as WSHttpBinding).MessageEncoding = WSMessageEncoding.Mtom;
            }
            else if (binding is NetNamedPipeBinding)
            {
                (binding as NetNamedPipeBinding).ReaderQuotas.MaxStringContentLength = int.MaxValue;
                (binding as NetNamedPipeBinding).MaxReceivedMessageSize = Int32.MaxValue;
                (binding as NetNamedPipeBinding).ReaderQuotas.MaxArrayLength = int.MaxValue;
            }
            else if (binding is NetTcpBinding)
            {
                (binding as NetTcpBinding).ReaderQuotas.MaxStringContentLength = int.MaxValue;
                (binding as NetTcpBinding).MaxReceivedMessageSize = Int32.MaxValue;
                (binding as NetTcpBinding).ReaderQuotas.MaxArrayLength = int.MaxValue;
            }
            else if (binding is NetPeerTcpBinding)
            {
                (binding as NetPeerTcpBinding).ReaderQuotas.MaxStringContentLength = int.MaxValue;
                (binding as NetPeerTcpBinding).MaxReceivedMessageSize = Int32.MaxValue;
                (binding as NetPeerTcpBinding).ReaderQuotas.MaxArrayLength = int.MaxValue;
            }

            // This runs for every binding type, including those not matched above. A null binding
            // throws here, if the base constructor has not already rejected it.
            binding.ReceiveTimeout = TimeSpan.FromMinutes(5);
        }

        #endregion

        #region IConfigurationReplication implementation

        /// <summary>
        /// Returns the full file path of the last serialized feature configuration file.
        /// If no file exists, the call will trigger a planned serialization and return its output file.
        /// </summary>
        /// <param name="instanceId">The id of the feature instance for which the configuration is requested.</param>
        /// <returns>The full path of the domain configuration file.</returns>
        public string GetFeatureConfigurationFile(Guid instanceId)
        {
            // Per the summary, the server may serialize the configuration before answering, so
            // this call can take longer than the others.
            return Channel.GetFeatureConfigurationFile(instanceId);
        }

        /// <summary>
        /// Provides a collection of framework level instance information;  Gateway, CustomerID etc.
        /// </summary>
        public FrameworkTenantsInfo GetFrameworkTenants()
        {
            return Channel.GetFrameworkTenants();
        }

        /// <summary>
        /// Returns a collection of installed feature classes.
        /// </summary>
        /// <returns>A collection of feature classes.</returns>
        public FeatureClassesInfo GetInstalledFeatureClasses()
        {
            return Channel.GetInstalledFeatureClasses();
        }

        /// <summary>
        /// Returns a collection of instantiated feature classes on the server.
        /// </summary>
        public FeatureInstancesInfo GetInstantiatedFeatureClasses()
        {
            return Channel.GetInstantiatedFeatureClasses();
        }

        /// <summary>
        /// Provides the current version of the configuration replication instance.
        /// </summary>
        /// <returns>DS Framework version number.</returns>
        public string GetVersion()
        {
            return Channel.GetVersion();
        }

        public void ClearClusterMemberDetailsCache()
        {
            // Takes no arguments and returns nothing, so the client cannot tell whether the cache
            // was cleared.
            Channel.ClearClusterMemberDetailsCache();
        }
        #endregion

        #region IConfigurationReplication Update management

        public void StartUpdateAllServers()
        {
            // The name says this only starts the update. Use GetServiceState to follow progress.
            Channel.StartUpdateAllServers();
        }

        public void StartUpdateServer(String clusterMemberHostname)
        {
            // The hostname is passed unchanged. A null or unknown name is handled by the service.
            Channel.StartUpdateServer(clusterMemberHostname);
        }
        #endregion

        #region IConfigurationReplication, asynchronous method implementations.

        /// <summary>
        /// Provides an async mechanism for beginning an update of configuration from the 'File Client'.
        /// </summary>
        /// <returns>An IAsyncResult indicating that the update has started</returns>
        public IAsyncResult BeginUpdateConfiguration(Guid synchronisationVersion, string serverEndPoint, AsyncCallback callback, Object state)
        {
            // Follows the Begin/End pattern. The callback and state are handed straight to the
            // channel, and each call must be paired with EndUpdateConfiguration on the same proxy.
            return Channel.BeginUpdateConfiguration(
                synchronisationVersion,
                serverEndPoint,
                callback,
                state
                );
        }

        /// <summary>
        /// Provides an async mechanism for for ending an update of configuration from the 'File Client'.
        /// </summary>
        /// <param name="asyncResult">The result returned when the update was begun.</param>
        /// <returns>The status of the update once it has ended</returns>
        public UpdateStatus EndUpdateConfiguration(IAsyncResult asyncResult)
        {
            // Takes the IAsyncResult returned by BeginUpdateConfiguration. Any fault from the
            // update is raised here, not at Begin.
            return Channel.EndUpdateConfiguration(asyncResult);
        }

        public SynchronisationState GetServiceState()
        {
            return Channel.GetServiceState();
        }
        #endregion


        /// <summary>
        /// Returns information about certificates on the remote server which do not exist on the local server.
        /// </summary>
        /// <param name="excludeCertThumbprints">A list of thumprints for certs which should be excluded from the results</param>
        public CertificatesInfo GetMissingStoreCertificates(List<String> excludeCertThumbprints)
        {
            // The list is sent as is. An empty list excludes nothing.
            return Channel.GetMissingStoreCertificates(excludeCertThumbprints);
        }

        /// <summary>
        /// Returns information about some framework level properties which may be required by the Cluster manager
        /// </summary>
        public FrameworkLevelProperties GetFrameworkLevelProperies()
        {
            return Channel.GetFrameworkLevelProperies();
        }

        /// <summary>
        /// Gets the specified file correlating to an instance's binding path
        /// </summary>
        /// <param name="instanceId">The id of the feature instance for which the configuration is requested.</param>
        public ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath)
        {
            // The templatePath is resolved on the server side for the given instance.
            return Channel.GetInstanceFile(instanceId, templatePath);
        }


        /// <summary>
        /// Gets the specified file relative to the configuration replication file path
        /// </summary>
        /// <param name="file">The path to the file</param>
        public ReplicationFileInfo GetReplicationFile(string file)
        {
            return Channel.GetReplicationFile(file);
        }

        /// <summary>
        /// Used to notify a client server about an external sync.
        /// </summary>
        public void RemoteServerSyncNotify(UpdateStatus status, int progress)
        {
            Channel.RemoteServerSyncNotify(status, progress);
        }
    }
}
