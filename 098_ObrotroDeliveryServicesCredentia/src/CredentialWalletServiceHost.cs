/*
 * Runs the credential wallet as a Windows service: OnStart initializes the Windsor-backed service
 * locator, creates the metrics object, resolves settings through the locator and hands both to a
 * controller that it starts, while OnStop terminates that controller and disposes the metrics. The
 * two fields are shared between the start and stop paths and stay null if startup fails before
 * reaching them. Startup requests extra time from the service control manager before and after
 * locator initialization.
 */
using System;
using System.ServiceProcess;
using Obrotro.DeliveryServices.CredentialWallet.BL;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Interfaces;
using Obrotro.DeliveryServices.CredentialWallet.PerformanceCounters;
using Obrotro.DeliveryServices.CredentialWallet.ServiceHost.Properties;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Diagnostics;

namespace Obrotro.DeliveryServices.CredentialWallet.ServiceHost
{
    public class CredentialWalletServiceHost : ServiceBase
    {
        /// <summary>
        /// 120000 ms, passed to each RequestAdditionalTime call during startup.
        /// </summary>
        private static readonly int TwoMinutesInMilliSeconds = (int)TimeSpan.FromMinutes(2).TotalMilliseconds;
        
        public CredentialWalletServiceHost()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            RequestAdditionalTime(TwoMinutesInMilliSeconds);
            TraceHelper.Tracer.WriteInformation("Starting Credential Wallet Service...");
            try
            {
                WindsorServiceLocatorInitializer.Initialize();
                // Requested again after locator setup so the remaining construction and start get
                // a fresh two-minute allowance.
                RequestAdditionalTime(TwoMinutesInMilliSeconds);
                metrics = new CredentialWalletMetrics();
                // Resolved only after the locator has been initialized above.
                var settings = ServiceLocation.GetInstance<ICredentialWalletSettings>();
                manager = new CredentialWalletServiceController(settings);
                manager.StartService(metrics);
            }
            catch (Exception ex)
            {
                // Any failure during startup is logged and the service stops itself instead of
                // letting the exception escape OnStart.
                ServiceLogger.ServiceError(ex);
                Stop();
            }
            TraceHelper.Tracer.WriteInformation("Credential Wallet Service started");
        }

        protected override void OnStop()
        {
            // Either field may still be null when OnStart failed before assigning it.
            if (manager != null)
            {
                manager.TerminateService();
            }
            if (metrics != null)
            {
                metrics.Dispose();
            }
        }

        private Obrotro.DeliveryServices.CredentialWallet.BL.CredentialWalletServiceController manager;
        private Obrotro.DeliveryServices.CredentialWallet.PerformanceCounters.CredentialWalletMetrics metrics;

        /// <summary>
        /// Mono's ServiceBase, under mono-service, has no service control manager waiting on the
        /// start and throws NotImplementedException here; there nothing needs the extra time.
        /// </summary>
        private new void RequestAdditionalTime(int milliseconds)
        {
            try
            {
                base.RequestAdditionalTime(milliseconds);
            }
            catch (System.NotImplementedException)
            {
            }
        }

        private void InitializeComponent()
        {
            ServiceName = Resources.ServiceDisplayName;
        }
    }
}
