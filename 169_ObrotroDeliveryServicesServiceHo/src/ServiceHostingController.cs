/*
 * Owns the WCF service hosts for the Windows service. CallStartUpModules runs every located
 * IStartupModule through pre-registration, registration and post-registration, and wraps any
 * failure in a StartupModuleException that names the phase. The constructor then stores the
 * enabled service controls in a static list. StartServices opens one ServiceHost per control in
 * comparer order and records each host. StopServices first tells every control it is stopping,
 * then closes or aborts the recorded hosts, while host closing and fault events are reported
 * through ServiceLogger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Diagnostics;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Exceptions;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Properties;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost
{
    public class ServiceHostingController
    {
        public ServiceHostingController()
        {
            // ServiceControls is static, so each new controller replaces the list that all
            // instances see.
            ServiceControls = new ServiceControlList(ServiceLocation.GetAllInstances<IWcfServiceControl>()).ThatAreEnabled();
        }

        // ReSharper disable once AutoPropertyCanBeMadeGetOnly.Local
        private List<ServiceHost> WcfServiceHosts
        {
            get;
            set;
        }

        public static ServiceControlList ServiceControls { get; private set; }

        public void StartServices()
        {
            TraceHelper.Tracer.WriteInformation("Attempting to start Wcf Services...");

            // A fresh list per start, so StopServices only touches hosts opened by the last
            // StartServices.
            WcfServiceHosts = new List<ServiceHost>();
            // InOrder sorts the shared list in place. If one host throws while opening, the loop
            // stops and the hosts already opened stay recorded.
            ServiceControls.InOrder().ForEach(StartHostedService);
            // Reversed so hosts close in the opposite order: controls opened A, B, C are closed C,
            // B, A.
            WcfServiceHosts.Reverse();

            TraceHelper.Tracer.WriteInformation("Wcf Services started.");
        }

        public void StopServices()
        {
            TraceHelper.Tracer.WriteInformation("Attempting to stop Wcf Services...");

            // ServiceControls keeps its sort from StartServices, so OnStopping runs in start
            // order, and every control is told before any host closes.
            ServiceControls.ForEach(HostedServiceStopping);
            WcfServiceHosts.ForEach(StopHostedService);

            TraceHelper.Tracer.WriteInformation("Wcf Services stopped.");
        }

        private void StartHostedService(IWcfServiceControl serviceControl)
        {
            // Passing the control as an object makes it the host's singleton service instance.
            var serviceHost = new ServiceHost(serviceControl);
            // The control can adjust the host before the event handlers are attached and before it
            // opens.
            serviceControl.OnServiceHostCreated(serviceHost);
            // ReSharper disable twice RedundantDelegateCreation
            serviceHost.Faulted += new EventHandler(HostFaulted);
            serviceHost.Closing += new EventHandler(HostClosing);
            // Open waits up to the endpoint's open timeout, and a host is recorded only once it
            // has opened.
            serviceHost.Open(serviceControl.Settings.Endpoint.OpenTimeout);
            WcfServiceHosts.Add(serviceHost);

            ServiceLogger.ServiceOpened(serviceControl.Settings.Endpoint.Uri);
        }

        private static void HostedServiceStopping(IWcfServiceControl serviceControl)
        {
            try
            {
                TraceHelper.Tracer.WriteInformation(string.Format("Stopping service control: {0}", serviceControl.Settings.Name));
                serviceControl.OnStopping();
            }
            catch (Exception ex)
            {
                // Non-fatal error, service should still be closed/terminated here.
                ServiceLogger.ServiceFailingDuringStop(serviceControl, ex);
            }
        }

        private static void StopHostedService(ServiceHost serviceHost)
        {
            try
            {
                // Hosts that are not open, for example faulted ones, are aborted to release them.
                if (serviceHost.State == CommunicationState.Opened)
                    serviceHost.Close();
                else
                    serviceHost.Abort();
            }
            catch (TimeoutException ex)
            {
                // After the timeout is logged, Abort forces the host down so it is still released.
                ServiceLogger.TerminationTimeout(ex);
                if (serviceHost != null)
                    serviceHost.Abort();
            }
            catch (Exception ex)
            {
                ServiceLogger.TerminationError(ex);
                // Rethrowing ends the loop in StopServices, so hosts later in the list are not
                // closed.
                throw;
            }
        }

        private void HostClosing(object sender, EventArgs e)
        {
            ServiceLogger.ServiceClosing();
        }

        private static void HostFaulted(object sender, EventArgs e)
        {
            ServiceLogger.ServiceFaulted();
        }

        private static void PreRegisterComponents(IStartupModule module)
        {
            // Each phase helper traces the module's type name before calling that phase.
            TraceHelper.Tracer.WriteInformation("Attempt to pre-register components for: {0}", module.GetType().ToString());
            module.PreRegisterComponents();
        }

        private static void RegisterComponents(IStartupModule module)
        {
            TraceHelper.Tracer.WriteInformation("Attempt to register components for: {0}", module.GetType().ToString());
            module.RegisterComponents();
        }

        private static void PostRegisterComponents(IStartupModule module)
        {
            TraceHelper.Tracer.WriteInformation("Attempt to post-register components for: {0}", module.GetType().ToString());
            module.PostRegisterComponents();
        }

        public static void CallStartUpModules()
        {
            // errorString follows the current phase, so the wrapped exception says where things
            // failed. For example, if a RegisterComponents call throws, the message is
            // StartupModules_RegistrationError.
            var errorString = Resources.StartupModules_GetInstances;
            try
            {
                // ToList resolves the modules once, so all three phases run over the same
                // instances in the same order.
                var modules = ServiceLocation.GetAllInstances<IStartupModule>().ToList();
                errorString = Resources.StartupModules_PreRegistrationError;
                // Each phase finishes on every module before the next phase starts.
                modules.ForEach(PreRegisterComponents);
                errorString = Resources.StartupModules_RegistrationError;
                modules.ForEach(RegisterComponents);
                errorString = Resources.StartupModules_PostRegistrationError;
                modules.ForEach(PostRegisterComponents);
            }
            catch (Exception ex)
            {
                throw new StartupModuleException(errorString, ex);
            }
        }
    }
}
