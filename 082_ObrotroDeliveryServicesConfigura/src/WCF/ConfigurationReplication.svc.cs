/*
 * Serves this server's configuration to other cluster members over WCF, lets them start, run and
 * finish synchronisation, and takes their progress reports. Most operations trace the caller's
 * hostname, which is read from a message header and cached per instance, and then pass one of two
 * gates. VerifyAccess guards reads and allows Idle or InProgress. VerifyLocalAccess guards sync
 * control and allows only Idle. Both gates end in VerifyIsAuthorized, which needs a version header
 * equal to the local version and a known certificate thumbprint for the caller. Outcomes go to a
 * static PersistServiceState shared by all calls, every operation but GetVersion closes DSRegistry
 * in a finally block, and caught failures are logged and rethrown as a FaultException carrying the
 * original message.
 */
using System;
using System.Collections.Generic;

using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml.Serialization;

using Obrotro.DeliveryServices.ConfigurationReplication.BL;
using Obrotro.DeliveryServices.ConfigurationReplication.BL.Synchronisation;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using ServiceStatus = Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.ConfigurationReplication.Exceptions;
using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell;
using Obrotro.DeliveryServices.ConfigurationReplication.Properties;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

using AccountManager = Obrotro.DeliveryServices.ConfigurationReplication.BL.AccountManager;

namespace Obrotro.DeliveryServices.ConfigurationReplication.WCF
{
    /// <summary>
    /// PerCall gives each operation a fresh instance, so the cached hostname and configuration
    /// reader never outlive one call, while the static members are shared by every call.
    /// UseSynchronizationContext false means calls are not marshalled onto a synchronization
    /// context.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.PerCall, IncludeExceptionDetailInFaults = true)]
    public class ConfigurationReplication : IConfigurationReplication
    {
        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;

        /// <summary>
        /// Set once in the static constructor, so every per-call instance and every queued update
        /// work item writes to the same persisted state. The Server-prefixed setters key their
        /// values by the caller's hostname.
        /// </summary>
        internal static IPersistServiceState PersistServiceState { get; private set; }

        /// <summary>
        /// Captured once from FrameworkControllerBase.FrameworkVersion. VerifyIsAuthorized compares
        /// each caller's version header against it, and GetVersion returns it.
        /// </summary>
        private static Version LocalPlatformVersion { get; set; }
        /// <summary>
        /// Built lazily by ConfigurationReader and reused for the rest of the call.
        /// </summary>
        private IServerConfiguration configurationReader;

        /// <summary>
        /// Backing field for RemoteHostname. It stays null until the first read fetches the value
        /// from the message header.
        /// </summary>
        private string remoteHostname;

        /// <summary>
        /// Runs once before the first instance is created, so all per-call instances share one
        /// PersistServiceState and one captured version.
        /// </summary>
        static ConfigurationReplication()
        {
            PersistServiceState = new PersistServiceState();

            LocalPlatformVersion = FrameworkControllerBase.FrameworkVersion;
        }

        /// <summary>
        /// The hostname of the server that is currently calling the service
        /// </summary>
        private string RemoteHostname
        {
            get
            {
                // The header is read at most once per call. If it is missing, GetRemoteHostname
                // throws RemoteHostNameUnavailable before the assignment, nothing is cached, and
                // every later read throws again.
                return remoteHostname ?? (remoteHostname = GetRemoteHostname());
            }
        }

        /// <summary>
        /// Access the local server's configuration
        /// </summary>
        private IServerConfiguration ConfigurationReader
        {
            get
            {
                // Only the first read in a call builds the reader from the DSRegistry framework
                // controller; later reads return the same object.
                try
                {
                    // create a new instance of the object for each request
                    if (null == configurationReader)
                    {
                        Tracer.WriteVerbose("ConfigurationReplication::ConfigurationReader: Creating the server configuration DSRegistry for {0}", RemoteHostname);
                        var controller = DSRegistry.GetRegistry().FrameworkController;
                        configurationReader = new ServerConfiguration(controller);

                    }

                    // service the request using the local server's configuration
                    return configurationReader;
                }
                catch(Exception ex)
                {
                    // Any failure while building the reader is logged as the service being
                    // unavailable and converted to a FaultException with the same message. The
                    // calling operation's catch block then handles it again.
                    ConfigurationReplicationLogger.DeliveryServicesUnavailable(ex);
                    throw new FaultException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Get WebInterface or Storefront feature config as string for distribution to remote server
        /// </summary>
        [OperationBehavior]
        public string GetFeatureConfigurationFile(Guid instanceId)
        {
            // The catch path always ends in a throw, so this null is never what a caller receives
            // for a failure.
            string result = null;

            try
            {
                Tracer.WriteVerbose("GetFeatureConfigurationFile: {0}", RemoteHostname);
                // Reads are allowed while this server is Idle or InProgress, and only for a caller
                // whose version header matches and whose certificate thumbprint is known.
                VerifyAccess();

                // Records under the caller's hostname which step of its sync it has reached.
                // HandleRemoteReplicationError overwrites this with Error if the step fails.
                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, ServiceStatus.UpdateStatus.GettingFeatureConfigurationFile);

                var configurationReader = ConfigurationReader;
                result = configurationReader.FeatureConfigurationFile(instanceId);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetrieveFeatureConfiguration(ex);
                // Stores the message, end time and Error status against the caller's hostname and
                // then throws a FaultException, so control never reaches the return below.
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                // Runs both after success and while the fault is propagating.
                DSRegistry.Close();
            }

            return result;
        }

        /// <summary>
        /// Retrieve a set of objects defining all the framework tenants configured on the local server.
        /// </summary>
        [OperationBehavior]
        public FrameworkTenantsInfo GetFrameworkTenants()
        {
            FrameworkTenantsInfo result = null;

            try
            {
                Tracer.WriteVerbose("GetFrameworkTenants: {0}", RemoteHostname);
                VerifyAccess();

                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, ServiceStatus.UpdateStatus.GettingFrameworkTenants);

                result = ConfigurationReader.GetFrameworkTenants();
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetrieveInstantiatedFeatureClasses(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return result;
        }

        /// <summary>
        /// Retrieve a set of objects defining the class of and the web.config attributes of all featured instantiated
        /// on the local server.
        /// </summary>
        [OperationBehavior]
        public FeatureInstancesInfo GetInstantiatedFeatureClasses()
        {
            FeatureInstancesInfo result = null;

            try
            {
                Tracer.WriteVerbose("GetInstantiatedFeatureClasses: {0}", RemoteHostname);
                VerifyAccess();

                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, ServiceStatus.UpdateStatus.GettingInstantiatedFeatureClasses);

                result = ConfigurationReader.InstantiatedFeatureClasses();
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetrieveInstantiatedFeatureClasses(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }
            return result;
        }

        /// <summary>
        /// Retrieve a set of objects defining metadata about all 'installed' features available on this local server.
        /// </summary>
        [OperationBehavior]
        public FeatureClassesInfo GetInstalledFeatureClasses()
        {
            FeatureClassesInfo result = null;

            try
            {
                Tracer.WriteVerbose("GetInstalledFeatureClasses: {0}", RemoteHostname);
                VerifyAccess();

                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, ServiceStatus.UpdateStatus.GettingInstalledFeatureClasses);

                // The installed-feature lookup needs an account manager, which is built here over
                // the manager returned by IisManagerFactory.Create.
                IAccountManager accountManager = new AccountManager(IisManagerFactory.Create());

                result = ConfigurationReader.InstalledFeatureClasses(accountManager);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetrieveInstalledFeatureClasses(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return result;
        }

        /// <summary>
        /// Purge the Cluster Member cache on the local server.
        /// </summary>
        [OperationBehavior]
        public void ClearClusterMemberDetailsCache()
        {
            try
            {
                Tracer.WriteVerbose("RefreshClusterMemberCache: {0}", RemoteHostname);
                // Only the version and certificate are checked, not the sync status, so the cache
                // can be purged in any update state.
                VerifyIsAuthorized();

                ConfigurationReaderBL.PurgeClusterMemberCache();
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RefreshClusterMemberCache(ex);
                // Failures are logged and faulted directly, without touching the persisted sync
                // error state.
                throw new FaultException(ex.Message);
            }
            finally
            {
                DSRegistry.Close();
            }
        }

        /// <summary>
        /// Initiate the local server to distribute its configuration to all servers in the cluster.
        /// </summary>
        [OperationBehavior]
        public void StartUpdateAllServers()
        {
            try
            {
                Tracer.WriteVerbose("StartUpdateAllServers: {0}", RemoteHostname);
                // Starting a distribution requires this server to be Idle. A busy server makes
                // VerifyLocalAccess throw, and HandleLocalReplicationError then records that
                // failure as the server-wide last sync error.
                VerifyLocalAccess();

                ConfigurationSyncController.UpdateAllServers(RemoteHostname);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.StartUpdateAllServers(ex);
                HandleLocalReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }
        }

        /// <summary>
        /// Asks this server to synchronise one named cluster member, after checking both the caller
        /// and the target.
        /// </summary>
        [OperationBehavior]
        public void StartUpdateServer(string clusterMemberHostname)
        {
            try
            {
                Tracer.WriteVerbose("StartUpdateServer: {0} <- {1}", RemoteHostname, clusterMemberHostname);
                VerifyLocalAccess();

                // check the target hostname is a recognised cluster members
                CertifyClusterMember(clusterMemberHostname);

                // The target has already passed CertifyClusterMember, so an unknown hostname fails
                // with ClusterMemberNotExist before any update starts.
                ConfigurationSyncController.UpdateServer(RemoteHostname, clusterMemberHostname);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.StartUpdateServer(ex);
                HandleLocalReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }
        }

        // Async functions
        [OperationBehavior]
        public IAsyncResult BeginUpdateConfiguration(Guid synchronisationVersion, string serverEndPoint, AsyncCallback callback, object state)
        {
            // This async result carries the caller's callback and state plus the endpoint. It
            // serves both as the work item's state and as the value returned to WCF, which later
            // passes it to EndUpdateConfiguration.
            var getUpdateConfigurationResult = new ServiceStatus.GetUpdateConfigurationAsyncResult(callback, state) { ServerEndPoint = serverEndPoint };
            try
            {
                Tracer.WriteVerbose("ConfigurationReplication::BeginUpdateConfiguration: Queueing work item ConfigurationSyncController.UpdateHostConfiguration");

                // If this check throws, no work item is queued and HandleLocalReplicationError
                // throws a FaultException instead of returning the result.
                VerifyLocalAccess();

                // The work item runs on a thread-pool thread after this method has returned.
                // RemoteHostname was already cached when VerifyLocalAccess passed it to
                // CertifyClusterMember, so the logging below reads the field.
                var workItemCallback = new System.Threading.WaitCallback((asr) =>
                {
                    ConfigurationReplicationLogger.ConfigurationReplicationStart(RemoteHostname);

                    Tracer.WriteVerbose("Thread principal: {0}", System.Threading.Thread.CurrentPrincipal.Identity.Name);

                    Tracer.WriteVerbose("IsAuthenticated: {0}", System.Threading.Thread.CurrentPrincipal.Identity.IsAuthenticated);

                    Tracer.WriteVerbose("AuthType: {0}", System.Threading.Thread.CurrentPrincipal.Identity.AuthenticationType);
                    
                    var updateStatus = ServiceStatus.UpdateStatus.Idle;
                    var result = (ServiceStatus.GetUpdateConfigurationAsyncResult)asr;

                    try
                    {
                        Tracer.WriteVerbose("ConfigurationReplication::BeginUpdateConfiguration: Executing ConfigurationSyncController.UpdateHostConfiguration work item");

                        updateStatus = ConfigurationSyncController.UpdateHostConfiguration(synchronisationVersion, result.ServerEndPoint);
                    }
                    catch (Exception ex)
                    {
                        // The exception is kept on the result so that EndUpdateConfiguration can
                        // turn it into a fault for the caller.
                        result.UpdateException = ex;

                        // On failure the reported status is whatever the controller currently
                        // holds, not a fixed Error value.
                        updateStatus = ConfigurationSyncController.CurrentUpdateStatus;

                        Tracer.WriteError("ConfigurationReplication::BeginUpdateConfiguration: Exception executing ConfigurationSyncController.UpdateHostConfiguration work item. {0}", ex);

                        ConfigurationReplicationLogger.NotifyConfigurationUpdate(ex);
                    }
                    finally
                    {
                        Tracer.WriteVerbose("BeginUpdateConfiguration: Complete {0}, executing callback", updateStatus);

                        // Set in finally, so the status is stored and OnCompleted runs whether the
                        // update succeeded or threw.
                        result.UpdateStatusResult = updateStatus;
                        result.OnCompleted();
                    }
                });

                // The result object is passed as the state argument, which the lambda casts back.
                System.Threading.ThreadPool.QueueUserWorkItem(workItemCallback, getUpdateConfigurationResult);
            }
            catch(Exception ex)
            {
                ConfigurationReplicationLogger.ConfigurationUpdateStartFailure(ex);
                HandleLocalReplicationError(ex);
            }
            finally
            {
                // Runs on the request thread as soon as the item is queued, regardless of when the
                // queued work finishes.
                DSRegistry.Close();
            }

            return getUpdateConfigurationResult;
        }

        [OperationBehavior]
        public ServiceStatus.UpdateStatus EndUpdateConfiguration(IAsyncResult asyncResult)
        {
            var result = ServiceStatus.UpdateStatus.Error;

            try
            {
                // The using disposes the async result after the status is read, including when a
                // fault is thrown inside the block.
                using (var updateStatus = (ServiceStatus.GetUpdateConfigurationAsyncResult)asyncResult)
                {
                    // Blocks this call until the async result's wait handle is signalled.
                    updateStatus.AsyncWaitHandle.WaitOne();

                    // Mono's dispatcher calls End straight after Begin, where .NET's calls it once the
                    // work is done: the local status is checked after the work, as it is on .NET.
                    VerifyLocalAccess();

                    // RemoteHostname is cached by the authorization check just above.
                    ConfigurationReplicationLogger.ConfigurationReplicationEnd(RemoteHostname);

                    result = updateStatus.UpdateStatusResult;

                    // When the result reports no success, the call faults with the work item's
                    // exception message even though result already holds the status. The catch
                    // below records it as the local sync error before rethrowing.
                    if (!updateStatus.Success)
                        throw new FaultException(updateStatus.UpdateException.Message);
                }
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.ConfigurationUpdateEndFailure(ex);
                HandleLocalReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            // Reached only when the try block completed, since the catch always throws.
            return result;
        }

        /// <summary>
        /// Retrieve a 'snapshot' of the current status of the ConfigurationSynchronisationService running on the
        /// local server.
        /// </summary>
        [OperationBehavior]
        public ServiceStatus.SynchronisationState GetServiceState()
        {
            try
            {
                Tracer.WriteVerbose("GetServiceState: {0}", RemoteHostname);
                // Like the cache purge, this snapshot needs only the version and certificate
                // checks, so it can be read in any update state.
                VerifyIsAuthorized();

                // Return the results
                return ConfigurationSyncController.State;
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetreiveServiceStatus(ex);
                throw new FaultException(ex.Message);
            }
            finally
            {
                DSRegistry.Close();
            }
        }


       /// <summary>
        /// Returns the version of the Delivery Services Management Service (ie. Configuration Replication 
        /// Windows Service) that is hosting this WCF service.
        /// </summary>
        [OperationBehavior]
        public string GetVersion()
        {
            // Runs without reading headers or checking access, and it does not close DSRegistry.
            return LocalPlatformVersion.ToString();
        }

        /// <summary>
        /// Retrieve a list of certificates from the local machines framework certificate store and return it
        /// to the remote server that called this method.
        /// </summary>
        [OperationBehavior]
        public CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints)
        {
            CertificatesInfo result = null;

            try
            {
                Tracer.WriteVerbose("GetMissingStoreCertificates: {0}", RemoteHostname);
                VerifyAccess();

                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, ServiceStatus.UpdateStatus.GettingStoreCertificates);

                // The caller's hostname is passed to the reader together with the thumbprints to
                // exclude.
                result = ConfigurationReader.GetMissingStoreCertificates(excludeCertThumbprints, RemoteHostname);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetreiveStoreCertificates(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return result;
        }

        [OperationBehavior]
        public FrameworkLevelProperties GetFrameworkLevelProperies()
        {
            FrameworkLevelProperties result = null;

            try
            {
                Tracer.WriteVerbose("GetFrameworkLevelProperties: {0}", RemoteHostname);
                VerifyAccess();

                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, ServiceStatus.UpdateStatus.GettingFrameWorkProperties);

                result = ConfigurationReader.GetFrameworkProperties();
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetreiveFrameworkLevelProperties(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return result;
        }

        [OperationBehavior]
        public ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath)
        {
            ReplicationFileInfo result = null;

            try
            {
                Tracer.WriteVerbose("GetInstanceFile: {0}", RemoteHostname);
                VerifyAccess();

                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, ServiceStatus.UpdateStatus.GettingInstanceFile);

                result = ConfigurationReader.GetInstanceFile(instanceId, templatePath);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetreiveFeatureInstanceFile(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return result;
        }

        [OperationBehavior]
        public ReplicationFileInfo GetReplicationFile(string file)
        {
            ReplicationFileInfo result = null;

            try
            {
                Tracer.WriteVerbose("GetReplicationFile: {0}", RemoteHostname);
                VerifyAccess();

                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, ServiceStatus.UpdateStatus.GettingReplicationFile);

                result = ConfigurationReader.GetReplicationFile(file);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetreiveFeatureInstanceFile(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return result;
        }

        [OperationBehavior]
        public void RemoteServerSyncNotify(ServiceStatus.UpdateStatus status, int progress)
        {
            try
            {
                // Error and Finished both log the end of the remote sync, and Preparing logs its
                // start. Any other status is only traced and stored below.
                switch (status)
                {
                    case ServiceStatus.UpdateStatus.Error:
                    case ServiceStatus.UpdateStatus.Finished:
                        ConfigurationReplicationLogger.RemoteSyncEnded(RemoteHostname);
                        break;

                    case ServiceStatus.UpdateStatus.Preparing:
                        ConfigurationReplicationLogger.RemoteSyncStarted(RemoteHostname);
                        break;
                }

                Tracer.WriteVerbose("RemoteServerSyncNotify: {0}, total complete {1}", status, progress);

                // All three values are stored under the caller's hostname, so RemoteHostname must
                // resolve from the header for the report to be kept.
                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, status);
                PersistServiceState.SetServerLastUpdateProgress(RemoteHostname, progress);
                PersistServiceState.SetLastNotificationTime(RemoteHostname, SystemTime.Now);
            }
            catch (Exception ex)
            {
                // Failures here are faulted without passing through HandleRemoteReplicationError,
                // so the caller's stored error state is left as it was.
                ConfigurationReplicationLogger.SyncNotfificationProgressFailure(ex, RemoteHostname);
                throw new FaultException(ex.Message);
            }
            finally
            {
                DSRegistry.Close();
            }
        }

        /// <summary>
        /// The local Sync Task has thrown an exception. log the error to the Persistance file & EventLog
        /// </summary>
        private static void HandleLocalReplicationError(Exception ex)
        {
            // Records the failure as the server-wide last sync error, with its end time and an
            // Error status. The remote handler instead keys these values by caller.
            PersistServiceState.SetLastSyncError(ex.Message);
            PersistServiceState.SetLastSyncEndTime(SystemTime.Now);

            PersistServiceState.SetLastUpdateStatus(ServiceStatus.UpdateStatus.Error);

            // This method always throws, so each call to it ends its catch block.
            throw new FaultException(ex.Message);
        }

        /// <summary>
        /// The remote Sync Task threw an exception. log the error to the Persistance file & EventLog
        /// </summary>
        private void HandleRemoteReplicationError(Exception ex)
        {

            // Each value is stored under the calling server's hostname, so the failure is tied to
            // the member whose step failed.
            PersistServiceState.SetServerLastSyncError(RemoteHostname, ex.Message);
            PersistServiceState.SetServerLastSyncEndTime(RemoteHostname, SystemTime.Now);

            PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, ServiceStatus.UpdateStatus.Error);

            throw new FaultException(ex.Message);
        }

        /// <summary>
        /// Ensure that the given cluster member is valid by looking up its cert as the server may not exist yet
        /// in the local Configuration Logging DB
        /// </summary>
        private static void CertifyClusterMember(string hostname)
        {
            // A new ConfigurationReaderBL is created on every call; nothing is cached between
            // checks.
            IConfigurationReaderBL configurationReaderBL = new ConfigurationReaderBL();

            var clusterMemberCertThumbprint = configurationReaderBL.GetClusterMemberCertificateThumbprint(hostname);

            // A null or empty thumbprint means the hostname is not a known cluster member. For
            // example, a hostname with no stored certificate fails here with
            // ClusterMemberNotExist.
            if (string.IsNullOrEmpty(clusterMemberCertThumbprint))
            {
                var ex = new ClusterMemberNotExist(hostname, Resources.ServiceConfiguration_ClusterMemberNotExist);

                Tracer.WriteError("ConfigurationReplication::CertifyClusterMember: Exception certifying cluster member {0}", ex);

                throw ex;
            }
        }

        /// <summary>
        /// Get the remote hostname from the incoming message header property argument.
        /// </summary>
        private static string GetRemoteHostname()
        {
            const string RemoteHostnameKey = "DeliveryServicesHostname";
            const string ServiceNamespace = "http://Obrotro/DeliveryServices/ConfigurationReplication/";

            // FindHeader returns -1 when no header with this name and namespace is present.
            var hostnameHeaderIndex = OperationContext.Current.IncomingMessageHeaders.FindHeader(RemoteHostnameKey, ServiceNamespace);

            if (hostnameHeaderIndex != -1)
            {
                var xmlReader = OperationContext.Current.IncomingMessageHeaders.GetReaderAtHeader(hostnameHeaderIndex);
                // The header element's text content is taken as the hostname and returned without
                // further checks.
                var hostName = xmlReader.ReadElementContentAsString();
                return hostName;
            }

            throw new RemoteHostNameUnavailable(Resources.RemoteHostNameUnavailable);
        }

        /// <summary>
        /// Get the remote Controller version from the incoming message header property argument.
        /// </summary>
        private static Version GetRemoteVersion()
        {
            const string RemoteVersionKey = "DeliveryServicesVersion";
            const string ServiceNamespace = "http://Obrotro/DeliveryServices/ConfigurationReplication/";

            var versionHeaderIndex = OperationContext.Current.IncomingMessageHeaders.FindHeader(RemoteVersionKey, ServiceNamespace);

            if (versionHeaderIndex != -1)
            {
                var xmlReader = OperationContext.Current.IncomingMessageHeaders.GetReaderAtHeader(versionHeaderIndex);
                var version = xmlReader.ReadElementContentAsString();
                // The text must parse as a Version, or the constructor throws before any
                // comparison. For example, "7.1" parses to Major 7 and Minor 1, with Build and
                // Revision unset.
                return new Version(version);
            }

            // When the header is missing, the call is rejected with RemoteHostVersionUnavailable.
            throw new RemoteHostVersionUnavailable(Resources.RemoteVersionUnavailable);
        }


        /// <summary>
        /// Gate for operations that start or finish a local update. The controller must be Idle,
        /// and then the caller must pass VerifyIsAuthorized.
        /// </summary>
        private void VerifyLocalAccess()
        {
            // The controller rests at Idle between updates.
            if (ConfigurationSyncController.CurrentUpdateStatus != ServiceStatus.UpdateStatus.Idle)
            {
                // The message is formatted with the current status, so the rejection shows which
                // state blocked the call.
                var ex = new Exception(string.Format(Resources.ConfigurationReplication_ConfigurationUnavailable, ConfigurationSyncController.CurrentUpdateStatus));

                Tracer.WriteError("ConfigurationReplication Configuration: Local access denied, {0}", ex);

                throw ex;
            }

            VerifyIsAuthorized();
        }

        /// <summary>
        /// Gate for configuration reads, which are also allowed during InProgress. For example,
        /// Idle and InProgress pass, while Preparing, Finished and Error are rejected.
        /// </summary>
        private void VerifyAccess()
        {
            // Members read this server's configuration while it rests or while it updates the cluster.
            if (ConfigurationSyncController.CurrentUpdateStatus != ServiceStatus.UpdateStatus.Idle
                && ConfigurationSyncController.CurrentUpdateStatus != ServiceStatus.UpdateStatus.InProgress)
            {
                var ex = new Exception(String.Format(Resources.ConfigurationReplication_ConfigurationUnavailable, ConfigurationSyncController.CurrentUpdateStatus));

                Tracer.WriteError("ConfigurationReplication Configuration: Access denied, {0}", ex);

                throw ex;
            }

            // The status is checked first, so a busy server rejects the call without reading the
            // version header.
            VerifyIsAuthorized();
        }


        /// <summary>
        /// This method checks that the local version of the DSMS (ie. Configuration Replication Windows Service) is equal
        /// to the DSMS version of the remote call that is attempting access. If the versions are different, an exception with
        /// a custom message will be thrown resulting in access to WCF being denied and an error in the log.
        /// </summary>
        private void VerifyIsAuthorized()
        {
            // If the remote version is different to the local version, throw an exception and deny access.

            if (!LocalPlatformVersion.Equals(GetRemoteVersion()))
            {
                throw new RemoteHostVersionIncompatible(Resources.RemoteVersionIncompatible);
            }

            // check the remote host is a recognised cluster members
            CertifyClusterMember(RemoteHostname);
        }
    }
}
