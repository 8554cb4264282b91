/*
 * Starts and stops the WCF host that lets other resolvers replicate into the local registration
 * store. StartService reads the peer resolver settings, looks up the IRegistrationStore and
 * requires that same object to implement IRegistrationReplication. It then wraps the store in one
 * ReplicationService instance, attaches the fault and closing handlers, and opens the host.
 * TerminateService closes an opened host or aborts it in any other state. The two methods share
 * only ReplicationHost, and PeerResolverService.OnStopping reaches TerminateService through the
 * service locator.
 */
using System.ServiceModel;
using System;
using System.ServiceModel.PeerResolvers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Properties;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.WCF
{
    /// <summary>
    /// Responsible for encapsulating the logic to manage replication
    /// of registrations as well as the registration replication service
    /// </summary>
    public class RegistrationReplicationController
    {
        #region Fields

        /// <summary>
        /// Cache for the settings lookup; it stays null until PeerResolverSettings is first read.
        /// </summary>
        private IPeerResolverSettings peerResolverSettings;

        #endregion

        #region Private Properties

        private IRegistrationStore RegistrationManager { get; set; }
        private ServiceHost ReplicationHost { get; set; }

        private IPeerResolverSettings PeerResolverSettings
        {
            // Resolves the settings once and caches them; if the locator returns null, nothing is
            // cached and the lookup runs again on the next read.
            get { return peerResolverSettings ?? (peerResolverSettings = ServiceLocation.GetInstanceOrDefault<IPeerResolverSettings>()); }
        }

        #endregion

        #region Private Methods

        #region Service Host monitoring

        /// <summary>
        /// Logs the shutdown and detaches both handlers, so the closing host no longer calls back
        /// into this controller.
        /// </summary>
        private void HostClosing(object sender, EventArgs e)
        {
            PRSLogger.ServiceClosing();

            if(ReplicationHost == null)
            {
                return;
            }

            ReplicationHost.Faulted -= HostFaulted;
            ReplicationHost.Closing -= HostClosing;
        }

        /// <summary>
        /// Static because it only logs and needs no controller state.
        /// </summary>
        private static void HostFaulted(object sender, EventArgs e)
        {
            PRSLogger.ServiceFaulted();
        }

        #endregion

        /// <summary>
        /// The host is built around a single ReplicationService object and returned unopened; the
        /// caller attaches handlers and opens it. A null argument makes the ReplicationService
        /// constructor throw ConfigurationErrorsException.
        /// </summary>
        private static ServiceHost CreateReplicationServiceHost(IPeerResolverSettings peerResolverSettings, IRegistrationReplication registrationReplication)
        {

            Tracer tracer = PRSTracer.Tracer;

            // The check skips reading the nested listener timeouts when verbose tracing is off.
            if(tracer.TraceVerbose)
            {
                tracer.WriteVerbose("Creating Registration Replication Wcf Service Host...");
                tracer.WriteVerbose("Replication Timeouts: Open: {0} Close: {1}", peerResolverSettings.ReplicationSettings.Listener.OpenTimeout, peerResolverSettings.ReplicationSettings.Listener.CloseTimeout);
            }

            ServiceHost replicationHost = new ServiceHost(new ReplicationService(peerResolverSettings, registrationReplication));
            tracer.WriteVerbose("Adding Endpoint at: {0}",peerResolverSettings.ReplicationSettings.Listener.Uri);
            replicationHost.AddServiceEndpoint(typeof(IRegistrationReplication),
                peerResolverSettings.ReplicationSettings.Listener.GetBinding(),
                peerResolverSettings.ReplicationSettings.Listener.Uri);

            Util.ConfigureServiceHost(replicationHost, peerResolverSettings.ReplicationSettings.Listener);

            return replicationHost;
        }

        #endregion


        /// <summary>
        /// Each early return below leaves ReplicationHost null, so a later TerminateService only
        /// traces that there is nothing to close.
        /// </summary>
        public virtual void StartService()
        {
            var pResolverSettings = PeerResolverSettings;

            if (pResolverSettings == null || !pResolverSettings.ReplicationSettings.Replicate)
            {
                PRSTracer.Tracer.WriteInformation("[RegistrationReplicationController] RegistrationReplication is not required.");
                return;
            }

            var registrationManager = ServiceLocation.GetInstanceOrDefault<IRegistrationStore>();
            if(registrationManager == null)
            {
                PRSTracer.Tracer.WriteWarning("[RegistrationReplicationController] No registration store found to replicate.");
                return;
            }

            // The store itself must implement the replication contract, because the host forwards
            // every incoming replication call to it.
            var registrationReplication = registrationManager as IRegistrationReplication;
            if(registrationReplication == null)
            {
                PRSTracer.Tracer.WriteInformation("[RegistrationReplicationController] The registration store does not support replication");
                return;
            }

            PRSTracer.Tracer.WriteVerbose("Starting Replication Service...");
            ReplicationHost = CreateReplicationServiceHost(pResolverSettings, registrationReplication);

            if (ReplicationHost == null)
            {
                return;
            }

            // Handlers are attached before Open, so a fault or close that happens while opening
            // still reaches them. A TimeoutException from Open propagates to the caller.
            ReplicationHost.Faulted += HostFaulted;
            ReplicationHost.Closing += HostClosing;
            ReplicationHost.Open(pResolverSettings.ReplicationSettings.Listener.OpenTimeout);

            PRSLogger.ReplicationServiceOpened(pResolverSettings.ReplicationSettings.Listener.Uri);
        }

        public virtual void TerminateService()
        {
            PRSLogger.ServiceTerminating();

            // The outer handler only sees exceptions thrown from inside the inner catch blocks,
            // such as a failing Abort; it logs them and rethrows.
            try
            {
                try
                {
                    if (ReplicationHost == null)
                    {
                        PRSTracer.Tracer.WriteVerbose("[RegistrationReplicationController] No replication host to close");
                        // This return leaves the method directly, so the final "complete" trace is
                        // not written in this case.
                        return;
                    }

                    PRSTracer.Tracer.WriteVerbose("[RegistrationReplicationController] Removing OnFaulted handler");
                    // Only the fault handler is removed here. Closing stays attached so that
                    // HostClosing logs the shutdown and detaches itself.
                    ReplicationHost.Faulted -= HostFaulted;

                    // Only an opened host can close gracefully; a created, opening or faulted host
                    // is aborted instead.
                    if(ReplicationHost.State == CommunicationState.Opened)
                    {
                        PRSTracer.Tracer.WriteVerbose("[RegistrationReplicationController] Closing Replication Host");
                        ReplicationHost.Close(PeerResolverSettings.ReplicationSettings.Listener.CloseTimeout);
                    }
                    else
                    {
                        PRSTracer.Tracer.WriteVerbose("[RegistrationReplicationController] Aborting Replication Host");
                        ReplicationHost.Abort();
                    }

                    // Clearing the property makes a repeated TerminateService call a no-op.
                    ReplicationHost = null;
                }
                catch(TimeoutException timeOut)
                {
                    // After a close timeout the host is aborted and cleared, so its listener is
                    // released rather than left half-closed.
                    PRSLogger.TerminationTimeout(timeOut);
                    if (ReplicationHost != null)
                    {
                        ReplicationHost.Abort();
                        ReplicationHost = null;
                    }
                }
                catch(Exception e)
                {
                    // Any other error is logged and swallowed. ReplicationHost stays set, so a
                    // later call tries the shutdown again.
                    PRSLogger.TerminationError(e);
                }
            }
            catch (Exception e)
            {
                PRSLogger.TerminationError(e);
                throw;
            }
            PRSTracer.Tracer.WriteVerbose("[RegistrationReplicationController] TerminateService complete.");
        }
    }
}
