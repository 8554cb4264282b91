using System;
using System.ServiceModel;
using System.ServiceModel.Description;

using Obrotro.DeliveryServices.ConfigurationReplication.Configuration;
using Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Interfaces;
using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;

using Obrotro.DeliveryServices.Diagnostics;

using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.ConfigurationReplication.WCF
{
    public class ConfigurationReplicationController
    {
        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;

        private ServiceHost Host { get; set; }

        private IConfigurationReplicationSettings settings;

        private IConfigurationReplicationSettings Settings
        {
            get
            {
                if (null == settings)
                {
                    // get the config options
                    settings = ConfigurationReplicationConfigSection.GetSection();
                }

                return settings;
            }
        }

        public virtual void StartService()
        {
            Tracer.WriteVerbose("Starting Configuration Replication Windows Service...");

            // Create the WCF host
            Host = CreateServiceHost();

            Host.Closing += HostClosing;

            // Open the host up for business
            Host.Open(Settings.Endpoint.OpenTimeout);

            // Only a host that opened is restarted when it faults; a failed open faults the host
            // and throws to the caller instead of starting again.
            Host.Faulted += HostFaulted;

            ConfigurationReplicationLogger.ServiceOpened(Settings.Endpoint.Uri);
        }

        private ServiceHost CreateServiceHost()
        {
            // Create the WCF host
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("Creating WCF Service Host for the Configuration Replication Windows service...");
                Tracer.WriteVerbose("WCF Timeouts: Open: {0} Close: {1}", Settings.Endpoint.OpenTimeout, Settings.Endpoint.CloseTimeout);
                Tracer.WriteVerbose("Endpoint: {0}", Settings.Endpoint.Uri);
            }

            // WCF provisions
            var serviceHost = new ServiceHost(typeof(ConfigurationReplication));

            var throttle = serviceHost.Description.Behaviors.Find<ServiceThrottlingBehavior>();

            if(throttle != null)
            {   
                serviceHost.Description.Behaviors.Remove<ServiceThrottlingBehavior>();
            }

            //The MaxConcurrentInstances should be greater than or equal than MaxConcurrentCalls for it to be effective
            throttle = new ServiceThrottlingBehavior{ MaxConcurrentCalls = 250, MaxConcurrentSessions = 500, MaxConcurrentInstances = 750 };

            serviceHost.Description.Behaviors.Add(throttle);

            var binding = (NetTcpBinding)Settings.Endpoint.GetBinding();

            binding.SendTimeout = System.TimeSpan.FromMinutes(20);

            binding.ReceiveTimeout = System.TimeSpan.FromMinutes(20);

            serviceHost.AddServiceEndpoint(typeof(Contract.IConfigurationReplication), binding, Settings.Endpoint.Uri);

            // configure common behaviours
            Util.ConfigureServiceHost(serviceHost, Settings.Endpoint);

            return serviceHost;
        }

        public virtual void TerminateService()
        {
            try
            {
                // perform any pre host termination steps, ie turning off messaging service/
                // cancelling database connections so the WCF Host can close safely
                ConfigurationReplicationLogger.ServiceTerminating();

                BeforeTerminate();

                // Shut down the WCF host
                if (Host != null)
                {
                    if (Host.State == CommunicationState.Opened)
                    {
                        // Close with a zero timeout.
                        Host.Close(new System.TimeSpan(0));
                    }
                    else
                    {
                        // A host in any other state, faulted included, is aborted to release it.
                        Host.Abort();
                    }

                    Host = null;
                }
            }
            catch (System.TimeoutException ex)
            {
                ConfigurationReplicationLogger.TerminationTimeout(ex);

                // Timeout occured, abort the service.
                if (Host != null)
                    Host.Abort();
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.TerminationError(ex);

                // Something else has gone wrong
                throw;
            }
            finally
            {
                AfterTerminate();
            }
        }

        /// <summary>
        /// Called before the host is terminated
        /// </summary>
        protected virtual void BeforeTerminate()
        { }

        /// <summary>
        /// Called after the host has been terminated
        /// </summary>
        protected virtual void AfterTerminate()
        { }

        private void HostClosing(object sender, System.EventArgs e)
        {
            ConfigurationReplicationLogger.ServiceClosing();

            Host.Faulted -= HostFaulted;
            Host.Closing -= HostClosing;
        }

        private void HostFaulted(object sender, System.EventArgs e)
        {
            ConfigurationReplicationLogger.ServiceFaulted();

            Tracer.WriteError("ConfigurationReplicationController: WCF Service HostFaulted. attempting restart...");

            // the host has faulted, try to restart it
            Host.Abort();

            StartService();
        }
    }
}
