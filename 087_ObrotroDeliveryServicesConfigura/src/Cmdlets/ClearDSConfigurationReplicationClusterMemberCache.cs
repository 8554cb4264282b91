/*
 * Asks the local configuration replication service to clear its cached cluster member details.
 * ProcessRecord builds a Windows-authenticated net.tcp endpoint to localhost with the shared
 * timeout constants, asks for confirmation, calls the service once and closes the proxy. The
 * cmdlet takes no parameters, so the target is always the local machine. Every exception is turned
 * into a non-terminating error.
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
    [Cmdlet(VerbsCommon.Clear, "DSConfigurationReplicationClusterMemberCache", SupportsShouldProcess = true,
        ConfirmImpact = ConfirmImpact.Low)]
    public class ClearDSConfigurationReplicationClusterMemberCache : DSCmdletBase
    {
        #region Methods

        protected override void ProcessRecord()
        {
            try
            {
                var configurationReplicationServiceAddress = new Uri(String.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", "localhost"));

                // The confirmation target is a fixed description, so -WhatIf names the action
                // rather than a host.
                if (!ShouldProcess("Clear local cluster member cache"))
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
                // Close is reached only when this call returns normally. An exception here goes
                // straight to the catch.
                client.ClearClusterMemberDetailsCache();
                client.Close();
            }
        
            catch (Exception ex)
            {
                // The ID is the verb-noun pair followed by the exception's full type name, e.g.
                // "Clear-DSConfigurationReplicationClusterMemberCache, System.TimeoutException".
                string errorId = String.Format("{0}-{1}", VerbsCommon.Clear, "DSConfigurationReplicationClusterMemberCache");

                ErrorRecord error = new ErrorRecord(ex, String.Format("{0}, {1}", errorId, ex.GetType().FullName), ErrorCategory.NotSpecified, null);
                
                WriteError(error);
            }
        }
        
        #endregion
    }
}
