/*
 * Runs a management-console scope node that lists gateways and offers an add-gateway wizard.
 * Initialize registers the business layers, controller and view model as container singletons,
 * then subscribes to event-aggregator events. Gateway lists that arrive with service-changed
 * events are copied into a local list and handed to the view model. Authentication-service changes
 * recompute a passthrough flag on the controller and a static basic-password flag, then rebuild
 * the actions pane. Property-changing events let the node veto some authentication setting
 * changes. Refresh, InitializeData, association changes and a successful wizard run each ask
 * GatewaysController to refresh the gateway list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Model.Events;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Controllers;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.RoamingModel.Powershell;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.ServiceRecords.Admin.Model.Interfaces;
using Obrotro.DeliveryServices.ServiceRecords.Admin.Model.PowerShell;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using PropertyChangingEventArgs = Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events.PropertyChangingEventArgs;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways
{
    [PluggableScopeNode]
    public class GatewaysNode : PluggableScopeNodeBase
    {
        /// <summary>
        /// Id of the single action that PopulateActions can add; the same id is passed to
        /// ScopeNodeActionHelper.CreateAction.
        /// </summary>
        private const string AddAGActionId = "AddGateway";

        /// <summary>
        /// Holds the latest gateway list from OnServiceChanged. Initialize creates it, and each
        /// update replaces its contents in place, so the list object stays the same.
        /// </summary>
        private List<ExtendedGatewayDTO> gateways;
        /// <summary>
        /// Read by OnDelegatedAuthenticationChanged to find out whether any gateway uses domain
        /// logon.
        /// </summary>
        protected List<ExtendedGatewayDTO> Gateways
        {
            get { return gateways; }
        }

        private GatewaysViewModel GatewaysVM { get; set; }

        private GatewaysController GatewaysController { get; set; }

        /// <summary>
        /// Static and written only by UpdateAGBasicPasswordRequired. It ends up true unless an
        /// enabled basic protocol's data model reports otherwise, and it also ends up true when the
        /// lookup throws.
        /// </summary>
        internal static bool AGBasicPasswordRequired { get; set; }

        /// <summary>
        /// Set after the wizard returns OK and passed to the view model with the next gateway list.
        /// It is then reset to empty, so only that first list carries the name.
        /// </summary>
        private string NewlyCreatedGatewayName { get; set; }

        public override void Initialize()
        {
            Logger.TraceInfo("GatewaysNode.Initialize");

            // Set up the IoC ready for resolving models and controllers.
            IoC.RegisterInstance(this);
            // Container-controlled lifetime makes each of these a single shared instance.
            // Resolving them straight away creates those instances during initialization instead
            // of on first use.
            IoC.RegisterType<IStoreServiceRecordBL, StoreServiceRecordBL>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IRoamingBL, RoamingBL>(new ContainerControlledLifetimeManager());
            IoC.Resolve<IRoamingBL>();
            IoC.Resolve<IStoreServiceRecordBL>();
            // The controller and view model are singletons too, so the instances resolved below
            // are the ones any other resolver of these types receives.
            IoC.RegisterType<GatewaysController>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<GatewaysViewModel>(new ContainerControlledLifetimeManager());

            // Initialize models
            gateways = new List<ExtendedGatewayDTO>();

            // Resolve dependencies
            GatewaysVM = IoC.Resolve<GatewaysViewModel>();
            GatewaysController = IoC.Resolve<GatewaysController>();

            // Refresh is the only standard verb enabled; the console's refresh reaches the Refresh
            // override below.
            EnabledStandardVerbs = StandardVerbs.Refresh;
            DisplayName = Resources.Gateways_GatewaysNode_Title;
            AttachTypedFormViewDescription<MMCViewHost<GatewaysMainView>, GatewaysFormView>(Resources.Gateways_GatewaysNode_Title);
            // The filter passes only gateway service events. PublisherThread runs the handler
            // synchronously on the publishing thread, and false means the subscription does not
            // keep this node alive.
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>().
                Subscribe(OnServiceChanged, ThreadOption.PublisherThread, false,
                    args => AdminConsoleServices.IsForGateways(args));
            // Uses the default subscription options with no filter, so every association change
            // triggers a refresh.
            EventAggregator.GetEvent<GatewaysAssociationChangedEvent>().Subscribe(OnGatewaysAssociationChangedEvent);
            // The same event type is subscribed three times with different filters: gateway,
            // authentication and store payloads each reach their own handler.
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(OnAuthServiceChanged, ThreadOption.PublisherThread, false,
                args => AdminConsoleServices.IsForAuthentication(args));
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(OnStoresServiceChanged, ThreadOption.PublisherThread, false,
                args => AdminConsoleServices.IsForStores(args));

            EventAggregator.GetEvent<RequestShowWizardEvent>()
                .Subscribe(OnRequestShowGatewaysWizard);

            SetupIcon();
            EventAggregator.GetEvent<DeployedProtocolsChangedEvent>()
                .Subscribe(OnDeployedProtocolsChanged, ThreadOption.PublisherThread, false);

            // The property-changing subscription lets this node cancel authentication changes in
            // OnDelegatedAuthenticationChanged and OnAuthenticationMethodChanged. The following
            // call with null computes both flags before any authentication event has arrived.
            EventAggregator.GetEvent<PropertyChangingEvent>().Subscribe(OnPropertyChanging, ThreadOption.PublisherThread, false);

            // We need do determine the protocol deployments while still initializing to make sure we
            // apply the correct security settings to the content
            OnDeployedProtocolsChanged(null);

            Navigator.Register(this);

            PluginDescription = Resources.GatewaysNode_GatewaysNode_Text;
            PluginIconSource = GetIconSource();
        }

        /// <summary>
        /// The status argument is not used; the controller does the refresh.
        /// </summary>
        public override void Refresh(AsyncStatus status)
        {
            Logger.TraceInfo("GatewaysNode.Refresh");
            GatewaysController.RefreshGatewaysList();
        }

        /// <summary>
        /// Loads data at start-up only in full operation mode; in other modes the list waits for a
        /// later refresh trigger.
        /// </summary>
        public override void InitializeData()
        {
            if (AdminConsoleMode == OperationMode.Full)
            {
                Logger.TraceInfo("GatewaysNode.InitializeData");
                GatewaysController.RefreshGatewaysList();
            }
        }

        public override IList<ActionsPaneItemWrapper> GetActions()
        {
            return PopulateActions();
        }

        /// <summary>
        /// The payload is expected to be a List&lt;ExtendedGatewayDTO&gt;. After the list is
        /// applied, the raw payload also becomes the node's Context.
        /// </summary>
        private void OnServiceChanged(ServiceChangedEventArgs eventArgs)
        {
            OnRetrieveGatewaysListImpl(eventArgs.Payload as List<ExtendedGatewayDTO>);
            Context = eventArgs.Payload;
        }

        /// <summary>
        /// In full mode a store change just refreshes gateways. Otherwise a non-empty store list
        /// switches the node to full mode without refreshing here. For example, a payload of two
        /// stores in another mode sets Mode to Full, and the next store event then refreshes.
        /// </summary>
        private void OnStoresServiceChanged(ServiceChangedEventArgs eventArgs)
        {
            if (Mode == OperationMode.Full)
            {
                GatewaysController.RefreshGatewaysList();
            } else {
                List<StoreSiteSummary> stores = eventArgs.Payload as List<StoreSiteSummary>;

                if (stores != null && stores.Count > 0)
                {
                    Mode = OperationMode.Full;                    
                }
            }            
        }

        /// <summary>
        /// Clear and AddRange keep the same list object, which Gateways exposes. The pending new
        /// gateway name goes to the view model together with the list and is then cleared.
        /// </summary>
        private void OnRetrieveGatewaysListImpl(List<ExtendedGatewayDTO> gatewaysList)
        {
            gateways.Clear();
            gateways.AddRange(gatewaysList);
            GatewaysVM.SetGateways(gatewaysList, NewlyCreatedGatewayName);

            NewlyCreatedGatewayName = string.Empty;
        }

        /// <summary>
        /// The changed gateways in the payload are ignored; the whole list is reloaded instead.
        /// </summary>
        private void OnGatewaysAssociationChangedEvent(List<ExtendedGatewayDTO> changedGateways)
        {
            Logger.TraceInfo("GatewaysNode.OnGatewaysAssociationChangedEvent called ");
            GatewaysController.RefreshGatewaysList();
        }

        /// <summary>
        /// This subscription has no filter, so the handler checks here that the request is meant
        /// for gateways. A wizard opened this way gets shownFromNode false.
        /// </summary>
        private void OnRequestShowGatewaysWizard(ServiceEventArgs args)
        {
            if (!AdminConsoleServices.IsForGateways(args))
            {
                return;
            }

            ShowCreateGatewayWizard(false);
        }

        /// <summary>
        /// Last authentication summary received. It is the fallback source of IIS site details for
        /// both flag calculations.
        /// </summary>
        private AuthenticationSiteSummary AuthSiteSummary { get; set; }

        /// <summary>
        /// Passes the summary to the controller, recomputes both flags from its protocols, or
        /// without protocols when the summary is null, and then rebuilds the actions so the add
        /// action matches the new passthrough flag.
        /// </summary>
        private void OnAuthServiceChanged(ServiceChangedEventArgs eventArgs)
        {
            Logger.TraceInfo("GatewaysNode.OnAuthServiceChanged");

            AuthSiteSummary = eventArgs.Payload as AuthenticationSiteSummary;
            GatewaysController.AuthSiteSummary = AuthSiteSummary;

            if (AuthSiteSummary == null)
            {
                Logger.TraceInfo("Authentication Site Summary is null.");
                OnDeployedProtocolsChanged(null);
            }
            else
            {
                Logger.TraceInfo("Authentication Site Summary: Deployed protocols count is {0}", AuthSiteSummary.Protocols.Count);
                OnDeployedProtocolsChanged(AuthSiteSummary.Protocols);
            }
            RefreshActions();
        }

        /// <summary>
        /// A null protocol list means the deployed protocols are unknown, as at initialization.
        /// Both update methods then use their fallback paths.
        /// </summary>
        private void OnDeployedProtocolsChanged(IList<AuthenticationProtocol> protocols)
        {
            Logger.TraceInfo("GatewaysNode.OnDeployedProtocolsChanged");
            if (protocols == null)
            {
                Logger.TraceInfo("'protocols' is null");
            }
            else
            {
                foreach (AuthenticationProtocol protocol in protocols)
                {
                    Logger.TraceInfo("{0} - {1}", protocol.DisplayName, protocol.Enabled);
                }
            }

            UpdateAGPassthroughStatus(protocols);
            UpdateAGBasicPasswordRequired(protocols);
        }

        /// <summary>
        /// If the passthrough protocol appears in the list, its Enabled value is used and no helper
        /// check runs: found but disabled gives false. If it is not listed, the helper checks the
        /// IIS details from AuthSiteSummary, and the result is false when there is no summary. Any
        /// exception also gives false. The result goes to the controller, where PopulateActions
        /// reads it.
        /// </summary>
        private void UpdateAGPassthroughStatus(IList<AuthenticationProtocol> protocols)
        {
            Logger.TraceInfo("GatewaysNode.UpdateAGPassthroughStatus");
            bool agPassthroughIsDeployedAndEnabled;
            try
            {
                // If we have had an event notification (e.g. from stepping through the Auth wizard) we can look this up quickly, otherwise use the slower 
                // Front End check.  This will have the side effect of making a db check.
                AuthenticationProtocol agPassthroughProtocol = null;
                if (protocols != null)
                {
                    agPassthroughProtocol = protocols.FirstOrDefault(AGPassthrough.IsAGPassthroughProtocol());
                }
                if (agPassthroughProtocol != null)
                {
                    agPassthroughIsDeployedAndEnabled = agPassthroughProtocol.Enabled;
                    Logger.TraceInfo("(protocol) agPassthroughIsDeployedAndEnabled = {0}", agPassthroughIsDeployedAndEnabled);
                }
                else
                {
                    agPassthroughIsDeployedAndEnabled = AuthSiteSummary != null &&
                                                        AGPassthrough.IsDeployedAndEnabled(AuthSiteSummary.IISSiteDetails);
                    Logger.TraceInfo("(Helper) agPassthroughIsDeployedAndEnabled = {0}", agPassthroughIsDeployedAndEnabled);
                }

                
            }
            catch (Exception e)
            {
                // If the check fails / throws an exception as it may when auth service is not yet installed - disable the AG services console extension.
                agPassthroughIsDeployedAndEnabled = false;
                Logger.TraceException(e, Resources.Error_FailedToReadAGPassthroughStatus);
            }

            GatewaysController.AGPassthroughIsDeployedAndEnabled = agPassthroughIsDeployedAndEnabled;
            Logger.TraceInfo("GatewaysNode.UpdateAGPassthroughStatus: agPassthroughIsDeployedAndEnabled = {0}", agPassthroughIsDeployedAndEnabled);
        }

        /// <summary>
        /// Only an enabled basic protocol can clear the flag. The cached DataModel is used when
        /// present; otherwise it is refreshed from AuthSiteSummary's IIS details. If
        /// AuthSiteSummary is null at that point, the dereference throws and the catch sets the
        /// flag to true.
        /// </summary>
        private void UpdateAGBasicPasswordRequired(IList<AuthenticationProtocol> protocols)
        {
            Logger.TraceInfo("GatewaysNode.UpdateAGBasicPasswordRequired");
            try
            {
                AuthenticationProtocol agBasicProtocol = null;
                if (protocols != null)
                {
                    agBasicProtocol = protocols.FirstOrDefault(GallaVikExtension.IsGallaVikProtocol());
                }
                

                if (agBasicProtocol != null && agBasicProtocol.Enabled)
                {
                    var bl = IoC.Resolve<IGallaVikBL>();
                    DataModel dataModel = bl.DataModel ?? bl.RefreshDataModel(AuthSiteSummary.IISSiteDetails);
                    
                    AGBasicPasswordRequired = dataModel.PasswordRequired;
                }
                else
                {
                    AGBasicPasswordRequired = true;
                }
            }
            catch (Exception e)
            {
                AGBasicPasswordRequired = true;
                Logger.TraceException(e, Resources.Error_FailedToReadAGBasicPasswordRequiredStatus);
            }
        }

        /// <summary>
        /// Only the two ids below are handled; any other id leaves Cancel unchanged.
        /// </summary>
        private void OnPropertyChanging(PropertyChangingEventArgs eventArgs)
        {
            if (eventArgs == null) return;
            switch (eventArgs.Id)
            {
                case "ConfigureDelegatedAuthentication":
                    OnDelegatedAuthenticationChanged(eventArgs);
                    break;

                case "AuthenticationMethodChangingActionId":
                    OnAuthenticationMethodChanged(eventArgs);
                    break;
            }
        }

        /// <summary>
        /// NewValue must be a bool. Turning the setting on is never questioned, and turning it off
        /// prompts only when at least one gateway uses Domain logon. For example, gateways with one
        /// Domain logon and one other logon cause the warning, and choosing Cancel sets
        /// args.Cancel.
        /// </summary>
        private void OnDelegatedAuthenticationChanged(PropertyChangingEventArgs args)
        {
            bool newValue = (bool)args.NewValue;

            if (newValue == true) return;

            if (Gateways == null || Gateways.All(g => g.Logon != LogonType.Domain))
                return;

            //ignore cancel buttons for non delegated authentication services in the gateway list
            CustomMessageBoxResult result = MessageBoxProvider.Show(Resources.DelegateCredentialValidation_Warning, Resources.DelegateCredentialValidation_WarningDescription,
                Authentication.Extensions.GallaVikExtension.Properties.Resources.Configure_Delegated_Authentication, CustomMessageBoxButton.OKCancel, CustomMessageBoxIcon.Warning);

            args.Cancel = result == CustomMessageBoxResult.Cancel;
        }

        /// <summary>
        /// NewValue must be a KeyValuePair of method key and enabled flag. Only disabling the one
        /// key compared below is checked. That change is vetoed with a message in CancelData while
        /// any service is bound to a gateway; all other changes are allowed.
        /// </summary>
        private void OnAuthenticationMethodChanged(PropertyChangingEventArgs args)
        {
            bool allowChange = true;
            KeyValuePair<string, bool> data = (KeyValuePair<string, bool>) args.NewValue;
            if (data.Value == false)
            {
                if (data.Key.Equals("eb6311c8-3627-4df4-9b22-df66ebbbb492"))
                {
                    allowChange = !IsAnyServiceBoundToAnyGateway();

                    if (!allowChange)
                        args.CancelData = Resources.AGBasicAuthenticationMethodInUse_Message;                    
                }
            }
            args.Cancel = !allowChange;
        }

        /// <summary>
        /// Returns true only for a non-null list of services with at least one entry.
        /// </summary>
        public bool IsAnyServiceBoundToAnyGateway()
        {
            var assignedServices = GatewaysController.RoamingBL.GetServicesUsingGateways();
            return assignedServices != null && assignedServices.Count > 0;
        }

        /// <summary>
        /// Returns an empty list when passthrough is not deployed and enabled. Otherwise it returns
        /// one action, which opens the wizard with shownFromNode true.
        /// </summary>
        private IList<ActionsPaneItemWrapper> PopulateActions()
        {
            var retActions = new List<ActionsPaneItemWrapper>();

            if (GatewaysController.AGPassthroughIsDeployedAndEnabled)
            {
                retActions.Add(ScopeNodeActionHelper.CreateAction(AddAGActionId, Resources.GatewaysNode_AddGatewayServer_ActionName,
                        Resources.GatewaysNode_AddAG_Description, this, OnManageAGSiteAction));
            }

            return retActions;
        }

        private void OnManageAGSiteAction(object sender, SyncActionEventArgs e)
        {
            Logger.TraceInfo("GatewaysNode.OnManageAGSiteAction");
            ShowCreateGatewayWizard(true);
        }

        /// <summary>
        /// The 16-pixel icon's strip index serves as both the normal and the selected image. The
        /// 48-pixel image is scaled to 32 pixels for the large strip, and its index is not kept.
        /// </summary>
        private void SetupIcon()
        {
            Bitmap img16 = ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.DeliveryServices.Admin.Roaming.GatewaysScopeNode;Component/Images/CloudNetworkWinFull.ico");
            int imgIndex = SnapIn.SmallImages.AddStrip(img16);
            ImageIndex = imgIndex;
            SelectedImageIndex = imgIndex;

            Bitmap img48 = ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.DeliveryServices.Admin.Roaming.GatewaysScopeNode;Component/Images/CloudNetwork_48x48.png");
            Bitmap img32 = new Bitmap(img48, 32, 32);
            SnapIn.LargeImages.AddStrip(img32);
        }

        /// <summary>
        /// Marked as not localizable because the value is a resource pack URI, not display text.
        /// </summary>
        [Localizable(false)]
        private static string GetIconSource()
        {
            return "pack://application:,,,/Obrotro.DeliveryServices.Admin.Roaming.GatewaysScopeNode;Component/000_Access_Combo_All.ico";
        }

        /// <summary>
        /// A new wizard controller is created on each call. Only an OK result records the created
        /// gateway name, and only when the view model and its Creating data exist, and then
        /// refreshes the list. Any other result changes nothing.
        /// </summary>
        private void ShowCreateGatewayWizard(bool shownFromNode)
        {
            Logger.TraceInfo("GatewaysNode.ShowCreateGatewayWizard: shownFromNode={0}", shownFromNode);
            WizardController = new AddGatewayWizardController(shownFromNode);

            string caption = Resources.GatewaysNode_AddGatewayServer_WizardCaption;
            DialogResult result = ShowWizard(caption);
            if (result == DialogResult.OK)
            {
                if (WizardController.ViewModel != null && WizardController.ViewModel.Creating != null)
                {
                    NewlyCreatedGatewayName = WizardController.ViewModel.Creating.CreatedServiceName;
                    Logger.TraceInfo("GatewaysNode.ShowCreateGatewayWizard: Newly created gateway name: '{0}'", NewlyCreatedGatewayName);
                }

                GatewaysController.RefreshGatewaysList();
            }
        }
    }
}
