using System;
using System.ServiceModel;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Interfaces;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.CredentialWallet.Helpers;
using Obrotro.DeliveryServices.CredentialWallet.PerformanceCounters;
using Obrotro.DeliveryServices.CredentialWallet.WCFService;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

namespace Obrotro.DeliveryServices.CredentialWallet.BL
{
    /// <summary>
    /// CW controller class.
    /// </summary>
    public class CredentialWalletServiceController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialWalletServiceController"/> class that obtains
        /// <see cref="ICredentialWalletSettings"/> from ambience
        /// </summary>
        public CredentialWalletServiceController()
        {
            // Settings is static, so whichever instance was constructed last supplies the settings
            // that every instance uses. StartService dereferences Settings.Endpoint, so this must
            // resolve to a non-null value before the service starts.
            Settings = ServiceLocation.GetInstanceOrDefault<ICredentialWalletSettings>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialWalletServiceController"/> class that obtains
        /// passed in credentialWalletSettings parameter
        /// </summary>
        public CredentialWalletServiceController(ICredentialWalletSettings credentialWalletSettings)
        {
            // This overwrites the shared static Settings for all instances, not just this one.
            Settings = credentialWalletSettings;
        }

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        /// <value>The host.</value>
        private ServiceHost Host { get; set; }

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        /// <value>The settings.</value>
        private static ICredentialWalletSettings Settings { get; set; }

        /// <summary>
        /// Starts the service.
        /// </summary>
        public virtual void StartService(CredentialWalletMetrics metrics)
        {
            TraceHelper.Tracer.WriteVerbose("Starting Credential Wallet Service...");

            Host = CreateServiceHost(metrics);

            // Handlers are attached before Open, so a fault that happens while opening is still
            // logged.
            Host.Faulted += HostFaulted;
            Host.Closing += HostClosing;
            // Open throws if OpenTimeout elapses, and in that case the opened event below is never
            // logged.
            Host.Open(Settings.Endpoint.OpenTimeout);
            
            WalletLogger.ServiceOpened(Settings.Endpoint.Uri);
        }

        private static ServiceHost CreateServiceHost(CredentialWalletMetrics metrics)
        {
            var tracer = TraceHelper.Tracer;

            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("Creating WCF Service Host for the Credential Wallet service...");
                tracer.WriteVerbose("WCF Timeouts: Open: {0} Close: {1}", Settings.Endpoint.OpenTimeout, Settings.Endpoint.CloseTimeout);
                tracer.WriteVerbose("Endpoint: {0}", Settings.Endpoint.Uri);
            }

            // Create the service host object.
            var serviceHost = new ServiceHost(new CredentialWalletService(Settings, metrics));

            // Turn off passing of exception details in faults.
            serviceHost.IncludeExceptionDetailInFaults(false);

            // Set throttling.
            serviceHost.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);

            // Add the service endpoint.
            serviceHost.AddServiceEndpoint(
                typeof(ICredentialWalletService),
                Settings.Endpoint.GetBinding(),
                Settings.Endpoint.Uri);

            // This runs after the endpoint is added, so the helper can see the endpoint.
            Util.ConfigureServiceHost(serviceHost, Settings.Endpoint);

            return serviceHost;
        }

        /// <summary>
        /// Terminates the service.
        /// </summary>
        public virtual void TerminateService()
        {
            try
            {
                WalletLogger.ServiceTerminating();

                // Do any additional work we need to before the service is taken down.
                BeforeTerminate();

                // A null Host means the service was never started or has already been terminated,
                // so calling this again does nothing.
                if (this.Host != null)
                {
                    // Close the connection to the service.
                    if (this.Host.State == CommunicationState.Opened)
                    {
                        this.Host.Close(Settings.Endpoint.CloseTimeout);
                    }
                    else
                    {
                        // A host in any other state, faulted included, is aborted to release it.
                        this.Host.Abort();
                    }

                    // Clearing the host makes a repeated TerminateService a no-op.
                    this.Host = null;
                }
            }
            catch (TimeoutException te)
            {
                // A timeout is logged and swallowed rather than rethrown. Host is still set here
                // because the assignment above was skipped.
                WalletLogger.TerminationTimeout(te);

                if (this.Host != null)
                {
                    // Abort tears the host down at once, without waiting for calls in progress.
                    // Host keeps referring to the aborted object afterwards.
                    this.Host.Abort();
                }
            }
            catch (Exception e)
            {
                WalletLogger.TerminationError(e);

                // Other errors propagate to the caller, and AfterTerminate still runs from the
                // finally block.
                throw;
            }
            finally
            {
                // Do any additional work we need to once the service is taken down.
                AfterTerminate();
            }
        }

        /// <summary>
        /// Extra work to do before the service is taken down.
        /// </summary>
        protected virtual void BeforeTerminate()
        {
        }

        /// <summary>
        /// Extra work to do after the service is taken down.
        /// </summary>
        protected virtual void AfterTerminate()
        {
        }

        /// <summary>
        /// Events for service is closing.
        /// </summary>
        private void HostClosing(object sender, EventArgs e)
        {
            WalletLogger.ServiceClosing();

            // Handlers are detached once shutdown begins, so a fault raised during an abort or
            // close is not logged as a service fault.
            this.Host.Faulted -= HostFaulted;
            this.Host.Closing -= this.HostClosing;
        }

        /// <summary>
        /// Events for host is faulted.
        /// </summary>
        private static void HostFaulted(object sender, EventArgs e)
        {
            WalletLogger.ServiceFaulted();
        }
    }
}
