/*
 * Three cmdlets talk to the locally running cluster service over a named pipe. One starts joining
 * this server to the group run by a named authorizer, one reads this server's local passcode, and
 * one reads the join status. Each builds the same client endpoint (no authentication mode,
 * WS-Security enabled, timeouts from the FeatureInstance Constants class), wraps it in
 * ClusterJoinLocalClientProxyWrapper, makes a single call and writes the response object.
 * Failures, including an unreachable service, become non-terminating error records whose id starts
 * with the cmdlet's verb and noun.
 */
namespace Obrotro.DeliveryServices.ClusterService.Installer.Cmdlets
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.ClusterService.ClientProxy;
    using Obrotro.DeliveryServices.ClusterService.Contract;
    using Obrotro.DeliveryServices.ClusterService.FeatureInstance;
    using Constants = Obrotro.DeliveryServices.ClusterService.FeatureInstance.Constants;
    using Obrotro.DeliveryServices.ClusterService.Installer.Properties;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// This is the start cluster join CMDLET.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Start, ClusterService.ClusterServiceJoinNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class StartDSClusterJoin : DSCmdletBase
    {
        #region Private Fields

        /// <summary>
        /// The authorizer host name.
        /// </summary>
        protected string authorizerHostName;

        /// <summary>
        /// The authorizer machine name.
        /// </summary>
        protected string authorizerMachineName;

        /// <summary>
        /// The passcode.
        /// </summary>
        protected string passcode;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets AuthorizerHostName.
        /// </summary>
        [Parameter(
            Position = 0,
            Mandatory = true,
            HelpMessageBaseName = "Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources",
            HelpMessageResourceId = "AuthorizerHostNameParameter")]
        [ValidateNotNullOrEmpty]
        public string AuthorizerHostName
        {
            get
            {
                return this.authorizerHostName;
            }

            set
            {
                this.authorizerHostName = value;
            }
        }

        /// <summary>
        /// Gets or sets the passcode.
        /// </summary>
        [Parameter(
            Position = 1,
            Mandatory = true,
            HelpMessageBaseName = "Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources",
            HelpMessageResourceId = "PasscodeParameter")]
        [ValidateNotNullOrEmpty]
        public string Passcode
        {
            get
            {
                return this.passcode;
            }

            set
            {
                this.passcode = value;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            // This check runs before the tracer is created, so -WhatIf skips both tracing and the
            // service call.
            if (!this.ShouldProcess("Start", "Join Server Group"))
            {
                return;
            }

            using (CmdletTracer tracer = this.CreateCmdletTracer())
            {
                try
                {
                    // The same endpoint settings are repeated in the two Get cmdlets below, so a
                    // change to the pipe address or timeouts must be made in all three.
                    var endpoint = new ClientEndpointBase
                                   {
                                       AuthenticationMode = AuthenticationMode.none,
                                       WsSecurityEnabled = true,
                                       OpenTimeout = Constants.OpenTimeout,
                                       CloseTimeout = Constants.CloseTimeout,
                                       SendTimeout = Constants.SendTimeout,
                                       Uri = new Uri(string.Format("net.pipe://localhost/Obrotro/ClusterService"))
                                   };

                    var clientProxy = new ClusterJoinLocalClientProxyWrapper(endpoint);

                    // The authorizer host name fills both ServerInfo arguments, the joiner is
                    // ServerInfo.LocalServer, and the passcode is sent as given.
                    var request = new ClusterJoinRequest
                                  {
                                      Authorizer = new ServerInfo(this.authorizerHostName, this.authorizerHostName),
                                      Joiner = ServerInfo.LocalServer,
                                      Passcode = this.passcode
                                  };

                    // The response is written unchanged; whatever status it carries is not checked
                    // here or turned into an error record.
                    ClusterResponse response = clientProxy.StartJoinCluster(request);

                    this.WriteObject(response);
                }
                catch (Exception ex)
                {
                    // Produces ids such as "Start-DSClusterJoin, System.TimeoutException".
                    string errorId = string.Format("{0}-{1}", VerbsLifecycle.Start, ClusterService.ClusterServiceJoinNoun);

                    var err = new ErrorRecord(ex, string.Format("{0}, {1}", errorId, ex.GetType().FullName), ErrorCategory.NotSpecified, null);

                    this.WriteError(err);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// The get local passcode CMDLET.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ClusterService.ClusterServicePasscodeNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.None)]
    public class GetDSClusterServiceLocalPasscode : DSCmdletBase
    {
        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            // Unlike Start-DSClusterJoin, this cmdlet checks ShouldProcess inside try and creates
            // no tracer, so an exception from that check is also reported as an error record.
            try
            {
                if (!this.ShouldProcess("Local", "Get Cluster Service passcode"))
                {
                    return;
                }

                var endpoint = new ClientEndpointBase
                               {
                                   AuthenticationMode = AuthenticationMode.none,
                                   WsSecurityEnabled = true,
                                   OpenTimeout = Constants.OpenTimeout,
                                   CloseTimeout = Constants.CloseTimeout,
                                   SendTimeout = Constants.SendTimeout,
                                   Uri = new Uri("net.pipe://localhost/Obrotro/ClusterService")
                               };

                var clientProxy = new ClusterJoinLocalClientProxyWrapper(endpoint);

                // The call takes no arguments, so the passcode comes entirely from the service
                // behind the pipe.
                ClusterPasscodeResponse response = clientProxy.GetPasscode();

                this.WriteObject(response);
            }
            catch (Exception ex)
            {
                string errorId = string.Format("{0}-{1}", VerbsCommon.Get, ClusterService.ClusterServicePasscodeNoun);

                var err = new ErrorRecord(ex, string.Format("{0}, {1}", errorId, ex.GetType().FullName), ErrorCategory.NotSpecified, null);

                this.WriteError(err);
            }
        }
    }

    /// <summary>
    /// Gets the state.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ClusterService.ClusterServiceStateNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.None)]
    public class GetDSClusterServiceState : DSCmdletBase
    {
        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            // This check sits inside try, as in the passcode cmdlet, and no tracer is created.
            try
            {
                if (!this.ShouldProcess("Local", "Get Cluster Service state"))
                {
                    return;
                }

                var endpoint = new ClientEndpointBase
                               {
                                   AuthenticationMode = AuthenticationMode.none,
                                   WsSecurityEnabled = true,
                                   OpenTimeout = Constants.OpenTimeout,
                                   CloseTimeout = Constants.CloseTimeout,
                                   SendTimeout = Constants.SendTimeout,
                                   Uri = new Uri("net.pipe://localhost/Obrotro/ClusterService")
                               };

                var clientProxy = new ClusterJoinLocalClientProxyWrapper(endpoint);

                // The trace line below reads members of the response, so a null response raises
                // NullReferenceException, which the catch reports as an error.
                ClusterJoinResponse response = clientProxy.GetJoinStatus();

                // Writes to System.Diagnostics trace listeners, not to the PowerShell streams; a
                // null RemoteServer is shown as "(none)".
                System.Diagnostics.Trace.WriteLine(string.Format("Status: {0} Message: {1} RemoteServer: {2}", response.StatusMessage, response.Status, response.RemoteServer ?? "(none)"));

                this.WriteObject(response);
            }
            catch (Exception ex)
            {
                // Produces ids such as "Get-DSClusterServiceState, System.TimeoutException".
                string errorId = string.Format("{0}-{1}", VerbsCommon.Get, ClusterService.ClusterServiceStateNoun);

                var err = new ErrorRecord(ex, string.Format("{0}, {1}", errorId, ex.GetType().FullName), ErrorCategory.NotSpecified, null);

                this.WriteError(err);
            }
        }
    }
}
