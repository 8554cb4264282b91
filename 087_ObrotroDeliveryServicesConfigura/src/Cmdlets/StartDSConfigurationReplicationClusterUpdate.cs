/*
 * Triggers a configuration update across all servers of the cluster through the local replication
 * service. ProcessRecord targets net.tcp on localhost with Windows authentication and the shared
 * timeouts, asks for confirmation, calls StartUpdateAllServers and closes the proxy. ConfirmImpact
 * High means PowerShell prompts by default, since the default $ConfirmPreference is High. Failures
 * are written as non-terminating errors.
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
    [Cmdlet(VerbsLifecycle.Start, "DSConfigurationReplicationClusterUpdate", SupportsShouldProcess = true, 
        ConfirmImpact = ConfirmImpact.High)]
    public class StartDSConfigurationReplicationClusterUpdate : DSCmdletBase
    {
        #region Methods

        protected override void ProcessRecord()
        {
            try
            {
                // Only the local service is contacted, and it receives the request to update every
                // server.
                var configurationReplicationServiceAddress = new Uri(String.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", "localhost"));

                // The confirmation target is a fixed description, so no host appears in the prompt
                // or the -WhatIf text.
                if (!ShouldProcess("Start update of cluster configuration"))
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
                // Close runs only if this call returns. An exception skips it and goes to the
                // catch.
                client.StartUpdateAllServers();
                client.Close();
            }
        
            catch (Exception ex)
            {
                // Example ID: "Start-DSConfigurationReplicationClusterUpdate,
                // System.TimeoutException".
                string errorId = String.Format("{0}-{1}", VerbsLifecycle.Start, "DSConfigurationReplicationClusterUpdate");

                ErrorRecord error = new ErrorRecord(ex, String.Format("{0}, {1}", errorId, ex.GetType().FullName), ErrorCategory.NotSpecified, null);
                
                WriteError(error);
            }
        }
        
        #endregion
    }
}
