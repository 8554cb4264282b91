using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Properties;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension
{
    // ReSharper disable InconsistentNaming
    /// <summary>
    /// Obrotro AG Basic Extension
    /// </summary>
    [PluggableScopeNodeExtension]
    public class GallaVikExtension : IPluggableScopeNodeExtension, Interfaces.IAuthenticationExtension
    {
        #region public

        #region public properties

        /// <summary>
        /// RoamingModel Feature class id
        /// </summary>
        public const string FeatureClassId = "eb6311c8-3627-4df4-9b22-df66ebbbb492";

        #endregion

        #endregion

        #region private

        #region private fields

        /// <summary>
        /// Business Layer
        /// </summary>
        IGallaVikBL gallaVikBL;

        /// <summary>
        /// ScopeNode
        /// </summary>
        PluggableScopeNodeBase authScopeNode;

        #endregion

        #region private properties

        /// <summary>
        /// Get snapin's context AuthSummary
        /// </summary>
        private Authentication.Model.AuthenticationSiteSummary AuthSummary
        {
            get
            {
                // Valid only after InitializeExtension has set authScopeNode.
                return (Authentication.Model.AuthenticationSiteSummary)authScopeNode.Context;
            }
        }

        /// <summary>
        /// Gets or sets the gateways from last update event from the RoamingModelExtension.
        /// </summary>
        /// <value>
        /// The gateways.
        /// </value>
        private List<ExtendedGatewayDTO> Gateways { get; set; }

        #endregion

        #region private methods

        /// <summary>
        /// A null protocol list counts as not deployed.
        /// </summary>
        private static bool IsGallaVikDeployed(IEnumerable<AuthenticationProtocol> deployedProtocols)
        {
            return deployedProtocols != null && deployedProtocols.Any(IsGallaVikProtocol());
        }

        /// <summary>
        /// Get Roaming Business Logic
        /// </summary>
        /// <returns></returns>
        private static IRoamingBL GetRoamingBL()
        {
            // A missing roaming service is not an error here; callers treat null as "no gateways".
            try
            {
                return IoC.Resolve<IRoamingBL>();
            }
            catch (Exception ex)
            {
                Logger.TraceWarning("Failed to find " + typeof(IRoamingBL).FullName + " implementation (ignoring): " + ex);
                return null;
            }
        }

        /// <summary>
        /// On service gateways changed event handler
        /// </summary>
        /// <param name="args">Information about the event</param>
        private void OnGatewaysChanged(ServiceChangedEventArgs args)
        {
            // The payload may not be a List of ExtendedGatewayDTO, in which case Gateways becomes
            // null and is then passed to the business layer as it is.
            Logger.TraceInfo("GallaVikExtension.OnGatewaysChanged");
            // Get gateway list form event
            Gateways = args.Payload as List<ExtendedGatewayDTO>;
            this.UpdateGateways(Gateways);
            try
            {
                // Raise the extension changed event to update the view
                this.EventAggregator.GetEvent<Interfaces.Events.ExtensionChangedEvent>().Publish(new EventArgs());
            }
            catch (Exception ex)
            {
                Logger.TraceError(string.Format(Resources.Failed_to_publish_extension_changed_Format, ex));
            }

        }

        /// <summary>
        /// On service deployed event handler
        /// </summary>
        /// <param name="gateways">The gateways</param>
        private void OnGatewaysAssociationChanged(List<ExtendedGatewayDTO> gateways)
        {
            Logger.TraceInfo("GallaVikExtension.OnGatewaysAssociationChanged");
            // An empty or null association list does nothing, so removing every gateway never
            // deploys the protocol or changes the password setting.
            if ((gateways != null) && (gateways.Count > 0))
            {
                Logger.TraceInfo(Resources.Trace_ObrotroAGPassThroughBegin);
                // Ensure that the protocol is deployed and enabled.
                Admin.Authentication.PowerShell.Interfaces.Helpers.AuthenticationProtocolHelper.EnsureIsDeployedAndEnabled(AuthSummary.IISSiteDetails, FeatureClassId);

                // Deployment must come first so that the site the password flag is written to
                // already has the protocol.
                this.EnableSSOForSmartCardAuth(gateways);
            }
        }

        /// <summary>
        /// On service gateways changed event handler
        /// </summary>
        /// <param name="gateway">The gateways.</param>
        private void OnGatewayConfigurationChanged(ExtendedGatewayDTO gateway)
        {
            Logger.TraceInfo("GallaVikExtension.OnGatewayConfigurationChanged");

            if (gateway == null)
            {
                return;
            }

            this.EnableSSOForSmartCardAuth(new List<ExtendedGatewayDTO> { gateway });
        }

        /// <summary>
        /// Turns password checking off when any given gateway uses smart card logon. It only ever
        /// clears the flag and never sets it back.
        /// </summary>
        private void EnableSSOForSmartCardAuth(IEnumerable<ExtendedGatewayDTO> gateways)
        {
            // Cannot use AuthSummary.DataModel because that only updates for Platform 
            // and Installation pages, not Tenant pages.
            var dataModel = this.gallaVikBL.DataModel ?? this.gallaVikBL.RefreshDataModel(this.AuthSummary.IISSiteDetails);
            if (dataModel != null && dataModel.PasswordRequired == true)
            {
                var haveSmartCardGateways = gateways.Any(g => g.Logon == LogonType.SmartCard);
                if (haveSmartCardGateways)
                {
                    // Set the PasswordRequired flag to false.
                    this.gallaVikBL.SetPasswordRequired(this.AuthSummary.IISSiteDetails, false);
                    // Reloads the cache so that later readers see PasswordRequired set to false.
                    this.gallaVikBL.RefreshDataModel(this.AuthSummary.IISSiteDetails);
                }
            }
        }

        /// <summary>
        /// On service protocol changed event handler.
        /// </summary>
        /// <param name="deployedProtocols">IList of Protocols</param>
        private void OnProtocolsChanged(IList<AuthenticationProtocol> deployedProtocols)
        {
            // Gateway settings are pushed only to a site that has the protocol deployed; if no
            // gateway event has arrived yet, an empty list is sent.
            if (!IsGallaVikDeployed(deployedProtocols))
            {
                return;
            }
            this.UpdateGateways(Gateways ?? new List<ExtendedGatewayDTO>());
        }

        /// <summary>
        /// Push a set of gateway config out to obrotro-ag-basic
        /// </summary>
        /// <param name="gateways">List of gateways to push out</param>
        private void UpdateGateways(List<ExtendedGatewayDTO> gateways)
        {
            gallaVikBL.UpdateGateways(AuthSummary.IISSiteDetails, gateways);
        }


        #endregion

        #endregion

        #region IPluggableScopeNodeExtension Members

        #region public properties

        /// <summary>
        /// Gets the Microsoft.Practices.Composite.Events.IEventAggregator to be used for handling events.
        /// </summary>
        public IEventAggregator EventAggregator { get; private set; }

        #endregion

        #region public methods

        public void InitializeExtension(IPluggableScopeNode scopeNode)
        {
            // The GallaVikBL registration must come before the Resolve calls here and in the
            // action handlers, or they would not get the shared instance.
            authScopeNode = (PluggableScopeNodeBase)scopeNode.ScopeNode;

            // Get the Microsoft.Practices.Composite.Events.IEventAggregator object from the IoC container.
            this.EventAggregator = IoC.Resolve<IEventAggregator>();

            // Register the business logic class with the IoC container
            IoC.RegisterType<IGallaVikBL, GallaVikBL>(new ContainerControlledLifetimeManager());

            this.gallaVikBL = IoC.Resolve<IGallaVikBL>();

            // Register event handlers
            // Assume the roaming model service is loaded and named "Gateways".
            // We can listen for data changes on this event to subscribe to the gateway list.
            this.EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(OnGatewaysChanged, ThreadOption.PublisherThread, false, args => args.ServiceName == "Gateways");

            // Subscribe to changes in the gateway associations, and push the list back out to 
            // obrotro-ag-basic.
            this.EventAggregator.GetEvent<GatewaysAssociationChangedEvent>().Subscribe(OnGatewaysAssociationChanged);

            // Subscribe to changes in gateway configuration made by admin console.
            this.EventAggregator.GetEvent<GatewayConfigurationChangedEvent>().Subscribe(OnGatewayConfigurationChanged);

            // Subscribe to changes to the authentication protocol list provided by extensions.
            this.EventAggregator.GetEvent<Authentication.Model.Events.DeployedProtocolsChangedEvent>().Subscribe(OnProtocolsChanged, false);
        }

        /// <summary>
        /// Get Extension Actions
        /// </summary>
        /// <returns></returns>
        public IList<ActionsPaneItemWrapper> GetExtensionActions()
        {
            // Obrotro AG Basic doesn't currently have any actions.
            return new List<ActionsPaneItemWrapper>();
        }

        /// <summary>
        /// Initialize Extension Data
        /// </summary>
        public void InitializeExtensionData()
        {

        }

        /// <summary>
        /// Get Extension Columns
        /// </summary>
        /// <param name="identityColumnViewModel"></param>
        /// <returns></returns>
        public List<GridColumnViewModel> GetExtensionColumns(GridColumnViewModel identityColumnViewModel)
        {
            // GallaVik extension does not add any grid columns
            return null;
        }

        /// <summary>
        /// Refresh Extension
        /// </summary>
        public void RefreshExtension(AsyncStatus status)
        {
            // Nothing to do for obrotro ag basic extension
        }

        #endregion

        #endregion

        #region IAuthenticationExtension Members

        /// <summary>
        /// Get status messages
        /// </summary>
        /// <returns></returns>
        public IList<StatusMessage> GetStatusMessages()
        {
            var statusMessages = new List<StatusMessage>();

            // A warning is shown only when the protocol is deployed and enabled and no gateway can
            // be found.
            var protocols = AuthSummary.Protocols;
            if (IsGallaVikDeployed(protocols))
            {
                if (protocols.First(IsGallaVikProtocol()).Enabled)
                {
                    var roamingBL = GetRoamingBL();
                    if (roamingBL == null || roamingBL.GetGateways().Count == 0)
                    {
                        // We have a null roaming BL -OR- the Roaming protocol is deployed and has no gateways.
                        statusMessages.Add(new StatusMessage
                        {
                            StatusType = StatusType.Warning,
                            Text = Resources.AddGateways,
                        });
                    }
                }
            }

            return statusMessages;
        }

        /// <summary>
        /// Whether the given authentication protocol is the Obrotro AG Basic protocol.
        /// </summary>
        /// <returns>True iff the protocol is the Obrotro AG Basic protocol.</returns>
        public static Func<AuthenticationProtocol, bool> IsGallaVikProtocol()
        {
            // Matches FeatureClassId ignoring case, so a GUID in upper or lower case matches
            // alike.
            return protocol => String.Compare(FeatureClassId, protocol.FeatureClassId, StringComparison.OrdinalIgnoreCase) == 0;

        }
        #endregion

    }
}
