/*
 * Asks the local replication service to update the configuration of one named server.
 * ProcessRecord always connects to net.tcp on localhost with Windows authentication and the shared
 * timeouts. The mandatory Hostname is used only as the confirmation target and as the argument to
 * StartUpdateServer. High confirm impact makes PowerShell prompt by default, and any failure
 * becomes a non-terminating error record.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer.Cmdlets
{
    [Cmdlet(VerbsLifecycle.Start, "DSConfigurationReplicationLocalUpdate", SupportsShouldProcess = true, 
        ConfirmImpact = ConfirmImpact.High)]
    public class StartDSConfigurationReplicationLocalUpdate : DSCmdletBase
    {
        #region Properties

        /// <summary>
        /// Mandatory and positional, as in Start-DSConfigurationReplicationLocalUpdate srv1. Empty
        /// strings are rejected before ProcessRecord runs.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true,
        HelpMessageBaseName = "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources",
        HelpMessageResourceId = "HostnameParameter")]
        [ValidateNotNullOrEmpty]
        public string Hostname
        {
            get;
            set;
        }

        #endregion

        #region Methods

        protected override void ProcessRecord()
        {
            try
            {
                // The connection address ignores Hostname. The named server reaches the service
                // only as the argument in the call below.
                var configurationReplicationServiceAddress = new Uri(String.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", "localhost"));

                // Confirms against the named server, e.g. "srv1", even though the connection goes
                // to localhost.
                if (!ShouldProcess(Hostname, "Start update of local configuration"))
                    return;

                var clientSettings =
                    new ConfigurationReplicationClientSettingsBase
                        {
                            Endpoint =
                                new ClientEndpointBase
                                    {
                                        AuthenticationMode = AuthenticationMode.windows,
                                        WsSecurityEnabled = true,
                                        OpenTimeout = Constants.OpenTimeout,
                                        CloseTimeout = Constants.CloseTimeout,
                                        SendTimeout = Constants.SendTimeout,
                                        Uri = configurationReplicationServiceAddress
                                    }
                        };
        
                var client = new ConfigurationReplicationProxyWrapper(clientSettings);
                // Close runs only when this call returns normally. An exception goes straight to
                // the catch.
                client.StartUpdateServer(Hostname);
                client.Close();
            }
        
            catch (Exception ex)
            {
                // Example ID: "Start-DSConfigurationReplicationLocalUpdate,
                // System.TimeoutException".
                string errorId = String.Format("{0}-{1}", VerbsLifecycle.Start, "DSConfigurationReplicationLocalUpdate");

                ErrorRecord error = new ErrorRecord(ex, String.Format("{0}, {1}", errorId, ex.GetType().FullName), ErrorCategory.NotSpecified, null);
                
                WriteError(error);
            }
        }
        
        #endregion
    }
}
