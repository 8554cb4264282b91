/*
 * Reads the replication service state from a chosen host, localhost by default, and writes the
 * returned state object to the pipeline. ProcessRecord derives the net.tcp address and confirms
 * against its host part. It then opens a Windows-authenticated proxy with the shared timeouts,
 * calls GetServiceState once and closes the proxy before writing any output. Errors, including a
 * malformed host name, become non-terminating error records.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
using Constants = Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance.Constants;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer.Cmdlets
{
    [Cmdlet(VerbsCommon.Get, "DSConfigurationReplicationState", SupportsShouldProcess = true,
        ConfirmImpact = ConfirmImpact.None)]
    public class GetDSConfigurationReplicationState : DSCmdletBase
    {
        #region Properties

        /// <summary>
        /// Optional. ValidateNotNullOrEmpty rejects an empty string when one is supplied, so the
        /// null fallback below covers only the omitted case.
        /// </summary>
        [Parameter(Position = 0, Mandatory = false,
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
                var configurationReplicationServiceAddress = new Uri(String.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", this.Hostname ?? "localhost"));
                
                // Confirms against the parsed host, e.g. "srv1", rather than the full address.
                if (!ShouldProcess(configurationReplicationServiceAddress.Host, "Get replication state"))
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
                var state = client.GetServiceState();
                client.Close();

                // The state is written only after Close returns, so a failing Close yields an
                // error and no output.
                WriteObject(state);
            }
        
            catch (Exception ex)
            {
                string errorId = String.Format("{0}-{1}", VerbsCommon.Get, "DSConfigurationReplicationState");

                ErrorRecord error = new ErrorRecord(ex, String.Format("{0}, {1}", errorId, ex.GetType().FullName), ErrorCategory.NotSpecified, null);
                
                WriteError(error);
            }
        }
        
        #endregion
    }
}
