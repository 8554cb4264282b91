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
    [Cmdlet(VerbsCommon.Get, "DSConfigurationReplicationVersion", SupportsShouldProcess = true,
        ConfirmImpact = ConfirmImpact.None)]
    public class GetDSServerVersion : DSCmdletBase
    {
		/// <summary>
		/// Both endpoints use these fields instead of the shared constants, limiting each probe's
		/// open, send and close to 10 seconds.
		/// </summary>
		private TimeSpan openTimeout = System.TimeSpan.FromSeconds(10);
		private TimeSpan closeTimeout = System.TimeSpan.FromSeconds(10);
		private TimeSpan sendTimeout = System.TimeSpan.FromSeconds(10);

        #region Properties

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
                // Because the property itself is assigned, the ?? "localhost" fallbacks in both
                // query methods never take effect when they are called from here.
                if (this.Hostname == null)
                {
                    this.Hostname = "localhost";
                }

                if (!this.ShouldProcess(this.Hostname, "Get server version"))
                {
                    return;
                }

                string version;
                try
                {
                    // The HTTP probe runs first. Any exception from it, including a timeout, falls
                    // through to the net.tcp query.
                    version = this.QueryIsZeus3Version();
                }
                catch(Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("[Get-DSServerVersion]:Unable to determine if version is 1.2:  {0}", e));
                    try
                    {
                        version = this.QueryStoreFrontVersion();
                    }
                    catch(Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("[Get-DSServerVersion]:Unable to determine if version is 2.0:  {0}", ex));
                        // Fallback when neither endpoint answers, so the caller still receives a
                        // version string.
                        version = "0.0.0.0";
                    }
                }                

                this.WriteObject(version);
            }

            catch (Exception ex)
            {
                // The ID uses the cmdlet's declared noun, DSConfigurationReplicationVersion, not
                // the class name.
                string errorId = String.Format("{0}-{1}", VerbsCommon.Get, "DSConfigurationReplicationVersion");

                ErrorRecord error = new ErrorRecord(ex, String.Format("{0}, {1}", errorId, ex.GetType().FullName), ErrorCategory.NotSpecified, null);

               this.WriteError(error);
            }
        }

        /// <summary>
        /// Returns whatever string the service's GetVersion reports. Unlike the HTTP probe, this
        /// endpoint does not set WsSecurityEnabled.
        /// </summary>
        private string QueryStoreFrontVersion()
        {
            var configurationReplicationServiceAddress = new Uri(String.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", this.Hostname ?? "localhost"));

            var clientSettings =
                new ConfigurationReplicationClientSettingsBase
                {
                    Endpoint =
                        new ClientEndpointBase
                        {
                            AuthenticationMode = AuthenticationMode.windows,
                            OpenTimeout = this.openTimeout,
                            CloseTimeout = this.closeTimeout,
                            SendTimeout = this.sendTimeout,
                            Uri = configurationReplicationServiceAddress
                        }
                };
            
            ConfigurationReplicationProxyWrapper client = new ConfigurationReplicationProxyWrapper(clientSettings);

            string version;
            // The finally closes the proxy even when GetVersion throws. The exception still
            // propagates to the catch in ProcessRecord.
            try
            {
                version = client.GetVersion();
            }
            finally
            {
                client.Close();
            }

            return version;
        }
        
        /// <summary>
        /// Reads no version from the service. The value is hard-coded and is returned only when
        /// GetServiceState completes without throwing.
        /// </summary>
        private string QueryIsZeus3Version()
        {
            //this method will return the version from zeus if this is a zeus server wont work with storefront
            string version;

            var configurationReplicationServiceAddress = new Uri(String.Format("http://{0}/Obrotro/DeliveryServices/ConfigurationReplication", this.Hostname ?? "localhost"));

            var clientSettings =
                new ConfigurationReplicationClientSettingsBase
                {
                    Endpoint =
                        new ClientEndpointBase
                        {
                            AuthenticationMode = AuthenticationMode.windows,
                            WsSecurityEnabled = true,
                            OpenTimeout = this.openTimeout,
                            CloseTimeout = this.closeTimeout,
                            SendTimeout = this.sendTimeout,
                            Uri = configurationReplicationServiceAddress
                        }
                };

            var client = new ConfigurationReplicationProxyWrapper(clientSettings);

            try
            {
                client.GetServiceState();

                version = "1.2.0.0";
            }
            finally
            {
                // Closing in finally releases the proxy whether or not the probe call succeeded.
                client.Close();
            }

            return version;
        }

        #endregion
    }
}
