/*
 * Wraps a WCF configuration-replication client so that each synchronous call opens a fresh client
 * proxy, forwards the call, logs and rethrows any error, and closes or aborts the proxy in a
 * finally block. Proxies come from the private GetClientProxy. It asks the base class for a client
 * built by CreateClient, which stamps the endpoint address with headers carrying the local
 * hostname and StoreFrontVersion. It then sets Windows impersonation and opens the client. The
 * asynchronous update keeps its proxy in asyncClientProxyInstance, so EndUpdateConfiguration, the
 * ExecuteConfigurationUpdate callback, Close, Dispose, RaiseTimeoutExceeded and the fault handler
 * all act on that one shared field. A second Begin before End replaces whatever proxy the field
 * held.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Interfaces;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Helpers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy
{
#region Service Client Class
    /// <summary>
    /// Implements the service contract itself, so callers can use the wrapper wherever the raw
    /// contract is expected. ClientProxyBase is given the settings and contract types and builds
    /// clients through the CreateClient override below.
    /// </summary>
    public class ConfigurationReplicationProxyWrapper : ClientProxyBase<IConfigurationReplicationClientSettings, IConfigurationReplication>, IConfigurationReplication, IDisposable
    {
        /// <summary>
        /// Applied in GetClientProxy to the Windows client credentials. With Impersonation, the
        /// service may act as the caller on its own machine but may not pass that identity on to
        /// further machines.
        /// </summary>
        private const System.Security.Principal.TokenImpersonationLevel Level = System.Security.Principal.TokenImpersonationLevel.Impersonation;
        /// <summary>
        /// Names of the two address headers. Combined with HeaderNamespace, they form the qualified
        /// header names that CreateClient attaches, and WCF sends them with every message on that
        /// proxy.
        /// </summary>
        private const string HostNameKey = "DeliveryServicesHostname";
        private const string VersionNameKey = "DeliveryServicesVersion";
        private const string HeaderNamespace = "http://Obrotro/DeliveryServices/ConfigurationReplication/";
        // Used for Diagnostics Tracing.
        private static readonly Tracer Tracer = ClientProxyTracer.Tracer;
        /// <summary>
        /// Static, so setting StoreFrontVersion on any one wrapper changes the version sent by all
        /// wrappers in the process. It only affects proxies created after the assignment.
        /// </summary>
        private static Version overrideStoreFrontVersion;
        /// <summary>
        /// Proxy owned by the pending asynchronous update, held between BeginUpdateConfiguration
        /// and its End call. Close sets it to null, as does Begin when the proxy is not left
        /// Opened.
        /// </summary>
        private ConfigurationReplicationClientProxy asyncClientProxyInstance;
        /// <summary>
        /// Backing delegate for ExecuteConfigurationUpdateCompleted. Subscriptions change it
        /// without a lock, through the compare-exchange loops in the event accessors.
        /// </summary>
        private ExecuteConfigurationUpdateEventHandler executeConfigurationUpdateCompleted;

        public Version StoreFrontVersion
        {
            // Falls back to the framework's own version while no override is set. For example,
            // after StoreFrontVersion = new Version(2, 1), every proxy created from then on sends
            // "2.1" in its version header.
            get { return overrideStoreFrontVersion ?? FrameworkControllerBase.FrameworkVersion; }
            set { overrideStoreFrontVersion = value; }
        }

        /// <summary>
        /// Only hands the settings to the base class. No connection is opened here; each operation
        /// opens its own proxy when it is called.
        /// </summary>
        public ConfigurationReplicationProxyWrapper(IConfigurationReplicationClientSettings serviceSettings)
            : base(serviceSettings)
        {
            return;
        }

        /// <summary>
        /// Runs when the wrapper is collected, so an asynchronous proxy still held then is closed
        /// or aborted through Close.
        /// </summary>
        ~ConfigurationReplicationProxyWrapper()
        {
            this.Close();
        }


        /// <summary>
        /// Both accessors read the current delegate, build the combined or reduced delegate, and
        /// swap it in only if the field still holds what was read; otherwise they retry. Two
        /// threads subscribing at once therefore cannot overwrite each other's handlers.
        /// </summary>
        public event ExecuteConfigurationUpdateEventHandler ExecuteConfigurationUpdateCompleted
        {
            add
            {
                ExecuteConfigurationUpdateEventHandler original;
                do
                {
                    original = executeConfigurationUpdateCompleted;
                    ExecuteConfigurationUpdateEventHandler changed = (ExecuteConfigurationUpdateEventHandler)Delegate.Combine(original, value);
                } while (original != Interlocked.CompareExchange(ref executeConfigurationUpdateCompleted, (ExecuteConfigurationUpdateEventHandler)Delegate.Combine(original, value), original));
            }
            remove
            {
                ExecuteConfigurationUpdateEventHandler original;
                do
                {
                    original = executeConfigurationUpdateCompleted;
                    ExecuteConfigurationUpdateEventHandler changed = (ExecuteConfigurationUpdateEventHandler)Delegate.Remove(original, value);
                } while (original != Interlocked.CompareExchange(ref executeConfigurationUpdateCompleted, (ExecuteConfigurationUpdateEventHandler)Delegate.Remove(original, value), original));
            }
        }

        /// <summary>
        /// Clears the field after closing, so a repeated Close or Dispose passes null to
        /// CloseConnection, which then does nothing.
        /// </summary>
        public void Close()
        {
            Tracer.WriteInformation("Closing proxy wrapper:");
            CloseConnection(this.asyncClientProxyInstance, "AysncProxy");
            this.asyncClientProxyInstance = null;
        }

        /// <summary>
        /// Ends the pending asynchronous call when the caller's own timeout elapses. A faulted
        /// proxy is aborted because closing a faulted WCF object throws. If Close throws for any
        /// other reason, the catch falls back to Abort so the channel is still torn down.
        /// </summary>
        public void RaiseTimeoutExceeded()
        {
            if (this.asyncClientProxyInstance != null)
            {
                try
                {
                    Tracer.WriteVerbose(string.Format("Closing '{0}' proxy due to timeout exception", this.asyncClientProxyInstance));

                    if (this.asyncClientProxyInstance.State == CommunicationState.Faulted)
                    {
                        this.asyncClientProxyInstance.Abort();
                    }
                    else
                    {
                        this.asyncClientProxyInstance.Close();
                    }
                }
                catch (Exception)
                {
                    Tracer.WriteWarning("GetInstalledFeatureClasses: Aborting '{0}' client proxy", this.asyncClientProxyInstance.State);
                    this.asyncClientProxyInstance.Abort();
                }
            }
        }

        /// <summary>
        /// Each synchronous operation follows this pattern: open a new proxy, forward the call, log
        /// and rethrow any failure, and in finally close the proxy whether the call succeeded or
        /// not. So no proxy outlives the call that opened it.
        /// </summary>
        public string GetFeatureConfigurationFile(Guid instanceId)
        {
            Tracer.WriteVerbose("GetFeatureConfigurationFile");
            // Starts as null so that, if GetClientProxy throws, the finally block passes null and
            // CloseConnection skips the close.
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                return clientProxy.GetFeatureConfigurationFile(instanceId);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("GetFeatureConfigurationFile: An error occured executing the method. '{0}'", ex);
                // A bare throw keeps the original exception and its stack trace for the caller
                // after logging.
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "GetFeatureConfigurationFile");
            }
        }

        /// <summary>
        /// Same open, call and close pattern as GetFeatureConfigurationFile; only the forwarded
        /// operation and the log label differ.
        /// </summary>
        public FrameworkTenantsInfo GetFrameworkTenants()
        {
            Tracer.WriteVerbose("GetFrameworkTenants");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                return clientProxy.GetFrameworkTenants();
            }
            catch (Exception ex)
            {
                Tracer.WriteError("GetFrameworkTenants: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "GetFrameworkTenants");
            }
        }

        public string GetVersion()
        {
            Tracer.WriteVerbose("GetVersion");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                return clientProxy.GetVersion();
            }
            catch (Exception ex)
            {
                Tracer.WriteError("GetVersion: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "GetVersion");
            }
        }
        public FeatureClassesInfo GetInstalledFeatureClasses()
        {
            Tracer.WriteVerbose("GetInstalledFeatureClasses");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                return clientProxy.GetInstalledFeatureClasses();
            }
            catch (Exception ex)
            {
                Tracer.WriteError("GetInstalledFeatureClasses: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "GetInstalledFeatureClasses");
            }
        }
        public FeatureInstancesInfo GetInstantiatedFeatureClasses()
        {
            Tracer.WriteVerbose("GetInstantiatedFeatureClasses");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                return clientProxy.GetInstantiatedFeatureClasses();
            }
            catch (Exception ex)
            {
                Tracer.WriteError("GetInstantiatedFeatureClasses: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "GetInstantiatedFeatureClasses");
            }
        }
        /// <summary>
        /// Stores the newly opened proxy in the shared field so that EndUpdateConfiguration or the
        /// ExecuteConfigurationUpdate callback can complete the call on the same channel later.
        /// </summary>
        public IAsyncResult BeginUpdateConfiguration(Guid synchronisationVersion, String serverEndPoint, AsyncCallback callback, object state)
        {
            Tracer.WriteVerbose("BeginUpdateConfiguration");
            try
            {
                this.asyncClientProxyInstance = this.GetClientProxy();
                return this.asyncClientProxyInstance.BeginUpdateConfiguration(synchronisationVersion, serverEndPoint, callback, state);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("BeginUpdateConfiguration: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                // Runs on success as well as failure. On success the proxy is normally still
                // Opened and is kept for End. If the proxy failed or faulted while the call was
                // starting, it is aborted and the field set to null, and the exception still
                // propagates from the catch.
                if (this.asyncClientProxyInstance != null && this.asyncClientProxyInstance.State != CommunicationState.Opened)
                {
                    Tracer.WriteWarning("BeginUpdateConfiguration: Aborting '{0}' client proxy", this.asyncClientProxyInstance.State);
                    this.asyncClientProxyInstance.Abort();
                    this.asyncClientProxyInstance = null;
                }
            }
        }
        /// <summary>
        /// Requires a prior BeginUpdateConfiguration on this wrapper, with asyncResult being the
        /// value that Begin returned. The proxy is taken from the shared field, not from the
        /// IAsyncResult.
        /// </summary>
        public UpdateStatus EndUpdateConfiguration(IAsyncResult asyncResult)
        {
            Tracer.WriteVerbose("EndUpdateConfiguration");
            try
            {
                return this.asyncClientProxyInstance.EndUpdateConfiguration(asyncResult);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("EndUpdateConfiguration: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                // Closes the asynchronous proxy whether End returned or threw, so each Begin and
                // End pair uses and releases exactly one proxy.
                CloseConnection(this.asyncClientProxyInstance, "EndUpdateConfiguration");
            }
        }
        public void ClearClusterMemberDetailsCache()
        {
            Tracer.WriteVerbose("ClearClusterMemberDetailsCache");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                clientProxy.ClearClusterMemberDetailsCache();
            }
            catch (Exception ex)
            {
                Tracer.WriteError("ClearClusterMemberDetailsCache: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "ClearClusterMemberDetailsCache");
            }
        }
        public SynchronisationState GetServiceState()
        {
            Tracer.WriteVerbose("GetServiceState");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                return clientProxy.GetServiceState();
            }
            catch (Exception ex)
            {
                Tracer.WriteError("GetServiceState: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "GetServiceState");
            }
        }
        /// <summary>
        /// The thumbprint list is passed to the service unchanged; this method neither checks nor
        /// copies it.
        /// </summary>
        public CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints)
        {
            Tracer.WriteVerbose("GetMissingStoreCertificates");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                return clientProxy.GetMissingStoreCertificates(excludeCertThumbprints);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("GetMissingStoreCertificates: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "GetMissingStoreCertificates");
            }
        }

        /// <summary>
        /// A void operation that uses the same pattern. Only failures reach the caller, as rethrown
        /// exceptions; success returns nothing.
        /// </summary>
        public void StartUpdateServer(string clusterMemberHostname)
        {
            Tracer.WriteVerbose("StartUpdateServer");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                clientProxy.StartUpdateServer(clusterMemberHostname);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("StartUpdateServer: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "StartUpdateServer");
            }
        }

        public void StartUpdateAllServers()
        {
            Tracer.WriteVerbose("StartUpdateAllServers");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                clientProxy.StartUpdateAllServers();
            }
            catch (Exception ex)
            {
                Tracer.WriteError("StartUpdateAllServers: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "StartUpdateAllServers");
            }
        }

        public FrameworkLevelProperties GetFrameworkLevelProperies()
        {
            Tracer.WriteVerbose("GetFrameworkLevelProperies");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                return clientProxy.GetFrameworkLevelProperies();
            }
            catch (Exception ex)
            {
                Tracer.WriteError("GetFrameworkLevelProperies: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "GetFrameworkLevelProperies");
            }
        }

        public ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath)
        {
            Tracer.WriteVerbose("GetInstanceFile");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                return clientProxy.GetInstanceFile(instanceId, templatePath);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("GetInstanceFile: An error occured executing the method. '{0}'", ex);
                throw;

            }
            finally
            {
                CloseConnection(clientProxy, "GetInstanceFile");
            }
        }

        public ReplicationFileInfo GetReplicationFile(string file)
        {
            Tracer.WriteVerbose("GetReplicationFile");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                return clientProxy.GetReplicationFile(file);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("GetReplicationFile: An error occured executing the method. '{0}'", ex);
                throw;

            }
            finally
            {
                CloseConnection(clientProxy, "GetReplicationFile");
            }
        }

        /// <summary>
        /// Sends an update status and a progress value to the service. The values are forwarded
        /// without any range check here.
        /// </summary>
        public void RemoteServerSyncNotify(UpdateStatus status, int progress)
        {
            Tracer.WriteVerbose("RemoteServerSyncNotify");
            ConfigurationReplicationClientProxy clientProxy = null;
            try
            {
                clientProxy = this.GetClientProxy();
                clientProxy.RemoteServerSyncNotify(status, progress);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("RemoteServerSyncNotify: An error occured executing the method. '{0}'", ex);
                throw;
            }
            finally
            {
                CloseConnection(clientProxy, "RemoteServerSyncNotify");
            }
        }

        /// <summary>
        /// Turns the Begin and End pair into a call that never throws to its caller. The outcome,
        /// whether success, a failure inside End, or a failure while starting, is delivered only
        /// through ExecuteConfigurationUpdateCompleted.
        /// </summary>
        public void ExecuteConfigurationUpdate(Guid synchronisationVersion, string serverEndPoint)
        {
            #region WCF Method Code
            try
            {
                // WCF invokes this callback when the call completes, possibly on another thread.
                // It reads asyncClientProxyInstance at that moment rather than capturing the proxy
                // this call started with. The state argument is null because the callback needs
                // only serverEndPoint and this wrapper, both captured.
                this.BeginUpdateConfiguration(synchronisationVersion, serverEndPoint, delegate(IAsyncResult asResult)
                {
                    Tracer.WriteVerbose("ExecuteConfigurationUpdate: executing callback");
                    // Overwritten by End's result, or by Failed (the name the update controller
                    // reads) if End throws. The completion event is raised in every case.
                    UpdateStatus updateStatus = UpdateStatus.Success;
                    Exception exception = null;
                    try
                    {
                        // Completes the call on the stored proxy. A service or channel failure
                        // lands in the catch instead of escaping the callback.
                        updateStatus = this.asyncClientProxyInstance.EndUpdateConfiguration(asResult);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        updateStatus = UpdateStatus.Failed;
                        Tracer.WriteError("ExecuteConfigurationUpdate: An error occured executing the method. '{0}'", ex);
                    }
                    finally
                    {
                        // The proxy is closed before the event is raised, so handlers see a
                        // finished call and may start another update on this wrapper.
                        CloseConnection(this.asyncClientProxyInstance, "ExecuteConfigurationUpdate");
                        // ErrorMessage is empty on success and holds the exception message on
                        // failure. Handlers can therefore test it without a null check.
                        var args = new UpdateEventArgs(serverEndPoint, updateStatus)
                        {
                            ErrorMessage = exception == null ? string.Empty : exception.Message
                        };
                        // Skips raising the event when nothing is subscribed, since invoking a
                        // null delegate would throw.
                        if (this.executeConfigurationUpdateCompleted != null)
                        {
                            this.executeConfigurationUpdateCompleted(this, args);
                        }
                    }
                }, null);
            }
            catch (Exception ex)
            {
                // A failure while opening the proxy or starting the call is not rethrown. It is
                // reported through the same event with Failed status, so callers learn every
                // outcome only from the event.
                CloseConnection(this.asyncClientProxyInstance, "ExecuteConfigurationUpdate");
                // Failed status, carrying the message from opening the proxy or starting the call.
                // If Begin had already aborted the proxy and cleared the field, the
                // CloseConnection just above received null and did nothing.
                var args = new UpdateEventArgs(serverEndPoint, UpdateStatus.Failed)
                {
                    ErrorMessage = ex.Message
                };
                if (this.executeConfigurationUpdateCompleted != null)
                {
                    this.executeConfigurationUpdateCompleted(this, args);
                }
            }
            #endregion
        }

        /// <summary>
        /// Closes any proxy still held for an asynchronous update. Unlike Close, it leaves the
        /// field unchanged.
        /// </summary>
        public void Dispose()
        {
            CloseConnection(this.asyncClientProxyInstance, "AsyncProxy");
        }

        #region ClientProxyBase members
        /// <summary>
        /// Called by the base class when it needs a new client. Both headers are fixed into the
        /// EndpointAddress at creation time, so a later change to StoreFrontVersion does not reach
        /// clients that already exist.
        /// </summary>
        protected override ClientBase<IConfigurationReplication> CreateClient(IClientEndpoint endpoint)
        {
            var hostnameKey = AddressHeader.CreateAddressHeader(HostNameKey, HeaderNamespace, ServerInfo.LocalServer.Hostname);
            var clientversionKey = AddressHeader.CreateAddressHeader(VersionNameKey, HeaderNamespace, this.StoreFrontVersion.ToString());

            // The concrete type here is what the cast in the private GetClientProxy relies on.
            return new ConfigurationReplicationClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri, hostnameKey, clientversionKey));
        }
        #endregion

        /// <summary>
        /// Subscribed to the channel factory of each proxy from GetClientProxy. Whichever factory
        /// faults, it logs the fault and closes or aborts the proxy held for the asynchronous
        /// update.
        /// </summary>
        private void ChannelFactoryFaulted(object sender, EventArgs e)
        {
            Tracer.WriteError("The Client proxy faulted.");
            CloseConnection(this.asyncClientProxyInstance, "AsyncProxy");
        }
        /// <summary>
        /// Hides the base overload only by its parameter list. It always uses the endpoint from
        /// ClientSettings and returns an already opened proxy, so callers must close it, which
        /// every operation here does in its finally block.
        /// </summary>
        private ConfigurationReplicationClientProxy GetClientProxy()
        {
            var clientProxy = (ConfigurationReplicationClientProxy)this.GetClientProxy(ClientSettings.Endpoint);
            clientProxy.ChannelFactory.Faulted += ChannelFactoryFaulted;

            // Impersonation is set only when the proxy exposes client credentials, and it matters
            // only for bindings that authenticate with Windows credentials.
            if (clientProxy.ClientCredentials != null)
            {
                Tracer.WriteInformation("Setting client proxy allowed impersonation level");
                clientProxy.ClientCredentials.Windows.AllowedImpersonationLevel = Level;
            }

            // Call Open to initalise the connection / TokenProvider
            Tracer.WriteInformation("Opening client proxy.");
            // Opening here makes connection and security setup failures throw inside the caller's
            // try. The caller's catch then logs them under its own method name.
            clientProxy.Open();

            return clientProxy;
        }
        /// <summary>
        /// Accepts null and does nothing in that case. A faulted object is aborted, since Close
        /// would throw; otherwise Close is tried, and if it throws, the error is logged as a
        /// warning and the object is aborted. proxyMethod is used only in the log text.
        /// </summary>
        private static void CloseConnection(ICommunicationObject clientProxy, string proxyMethod)
        {
            if (clientProxy != null)
            {
                try
                {
                    Tracer.WriteVerbose(string.Format("Closing '{0}' proxy", proxyMethod));

                    // For example, a proxy whose service call failed with a communication error is
                    // usually Faulted by now, so it takes the Abort branch.
                    if (clientProxy.State == CommunicationState.Faulted)
                    {
                        clientProxy.Abort();
                    }
                    else
                    {
                        clientProxy.Close();
                    }
                }
                catch (Exception)
                {
                    // Close can throw, for example on a timeout or a broken connection. The
                    // exception is not rethrown, so a failed close never hides the result or
                    // exception of the operation that called this from its finally block.
                    Tracer.WriteWarning("GetInstalledFeatureClasses: Aborting '{0}' client proxy", clientProxy.State);
                    clientProxy.Abort();
                }
            }
        }
    }
#endregion
}
