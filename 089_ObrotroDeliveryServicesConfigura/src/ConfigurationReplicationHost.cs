/*
 * Hosts configuration replication as a Windows service. OnStart asks for extra start time,
 * initializes the Windsor service locator, hooks a process-wide unhandled-exception tracer, then
 * builds and starts a ConfigurationReplicationController. OnStop terminates that controller if one
 * exists. The controller field is the only state shared between start and stop. A failure anywhere
 * in start is traced, logged through ServiceLogger and followed by Stop.
 */
using System;
using System.ServiceProcess;

using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.ServiceHost.Properties;
using Obrotro.DeliveryServices.ConfigurationReplication.WCF;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Diagnostics;

namespace Obrotro.DeliveryServices.ConfigurationReplication.ServiceHost
{
    public class ConfigurationReplicationHost : ServiceBase
    {
        /// <summary>
        /// Stays null until construction succeeds, so OnStop must check it.
        /// </summary>
        private ConfigurationReplicationController controller;

        public ConfigurationReplicationHost()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // Goes through the private wrapper below, asking for 120000 ms more before the
                // start is treated as hung.
                this.RequestAdditionalTime((int)TimeSpan.FromMinutes(2).TotalMilliseconds);
                ConfigurationReplicationTracer.Tracer.WriteInformation(string.Format("Starting {0} Service...", Resources.ServiceDisplayName));

                WindsorServiceLocatorInitializer.Initialize();

                // A second two-minute request after locator initialization renews the allowance
                // before the controller starts.
                RequestAdditionalTime((int)TimeSpan.FromMinutes(2).TotalMilliseconds);
                // Only traces the exception; it does not keep the process from terminating.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
                controller = new ConfigurationReplicationController();
                controller.StartService();
            }
            catch (Exception ex)
            {
                ConfigurationReplicationTracer.Tracer.WriteInformation(string.Format("Failed to start {0} due to the following error. {1}", Resources.ServiceDisplayName, ex));

                ServiceLogger.ServiceError(ex);
                // Stop leads to OnStop, where controller may still be null.
                this.Stop();
            }

            ConfigurationReplicationTracer.Tracer.WriteInformation(string.Format("{0} Service started", Resources.ServiceDisplayName));
        }

        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("CurrentDomainUnhandledException: {0}", e);
        }

        protected override void OnStop()
        {
            if (controller != null)
            {
                controller.TerminateService();
            }

            ConfigurationReplicationTracer.Tracer.WriteInformation(string.Format("{0} Service stopped", Resources.ServiceDisplayName));
        }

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

        /// <summary>
        /// The name comes from resources and is what the service registers under.
        /// </summary>
        private void InitializeComponent()
        {
            ServiceName = Resources.ServiceDisplayName;
        }
    }
}
