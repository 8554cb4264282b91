/*
 * Runs the hosting as a Windows service. OnStart sets up the Windsor service locator, runs the
 * startup modules, then builds a ServiceHostingController and opens its WCF hosts. Before each
 * step it asks the service control manager for two more minutes. The order matters: modules
 * register components in the locator's container, and the controller's constructor then resolves
 * service controls from the locator. If any step throws, the error is logged and the service stops
 * itself; OnStop and OnShutdown both end in the controller's StopServices.
 */
using System.ServiceProcess;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Diagnostics;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost
{
    public class HostingWindowsService : ServiceBase
    {
        private ServiceHostingController serviceHostingController;

        public HostingWindowsService()
        {
            // CanShutdown makes the service control manager call OnShutdown at system shutdown,
            // and CanStop allows stop requests to reach OnStop.
            CanShutdown = true;
            CanStop = true;
        }

        protected override void OnStart(string[] args)
        {
            RequestAdditionalTime();
            TraceHelper.Tracer.WriteInformation("Starting Hosting Service...");

            try
            {
                WindsorServiceLocatorInitializer.Initialize();
                RequestAdditionalTime();
                ServiceHostingController.CallStartUpModules();
                RequestAdditionalTime();
                serviceHostingController = new ServiceHostingController();
                RequestAdditionalTime();
                serviceHostingController.StartServices();
            }
            catch (System.Exception ex)
            {
                ServiceLogger.ServiceError(ex);
                // Stop runs OnStop, which may happen before the controller exists.
                Stop();
            }

            TraceHelper.Tracer.WriteInformation("Service hosting started");
        }

        protected override void OnStop()
        {
            RequestAdditionalTime();
            TraceHelper.Tracer.WriteInformation("Stopping the Windows Service...");

            // The controller is still null when OnStart failed before constructing it.
            if (serviceHostingController != null)
            {
                serviceHostingController.StopServices();
            }

            TraceHelper.Tracer.WriteInformation("The Windows Service was stopped.");
        }

        protected override void OnShutdown()
        {
            // Shutdown goes through Stop so the same OnStop path closes the hosts.
            Stop();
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

        private void RequestAdditionalTime()
        {
            // 2.Minutes() gives 120000 milliseconds, requested again on every call.
            RequestAdditionalTime((int)2.Minutes().TotalMilliseconds);
        }
    }
}
