/*
 * Acts as the console view for one selected gateway: it builds that gateway's action list and runs
 * the dialog behind each action. InitializeView resolves the business layer and controller and
 * subscribes to the gateway selection event. InitializeViewData publishes the view model's current
 * selection on that event, and the handler stores it in Context, which the Gateway property reads
 * back. GetViewActions turns that Context into actions, and each click handler opens a modal
 * dialog for the same gateway; on OK it asks the controller to refresh the gateway list. Removal
 * first asks the business layer which services use the gateway, so the confirmation can name them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Controllers;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Presentation.Events;



namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways
{
    /// <summary>
    /// View used to display the NetScaler Gateway appliances (Get list of NetScaler Gateway from StoreService)
    /// </summary>
    public class GatewaysFormView : PluggableScopeNodeViewBase
    {
        #region Constant variables

        /// <summary>
        /// Action identifiers passed to ScopeNodeActionHelper when GetViewActions builds the action
        /// pane. Each action and the separator gets its own id.
        /// </summary>
        public const string ChangeGeneralSettingsId = "ChangeGeneralSettings";
        public const string ManageAppliancesId = "ManageAppliances";
        public const string EnableSilentAuthenticationId = "EnableSilentAuthentication";
        public const string SecureTicketAuthorityId = "SecureTicketAuthority";
        public const string GatewaysNodeSeparatorId = "GatewaysNodeSeparator";
        public const string RemoveGatewayServerId = "RemoveGatewayServer";

        #endregion
        /// <summary>
        /// Context current state
        /// </summary>
        protected ExtendedGatewayDTO Gateway
        {
            get
            {
                // A null Context gives null here, which is what the handlers' null checks rely on.
                // A non-null Context of any other type makes this cast throw InvalidCastException.
                return (ExtendedGatewayDTO)Context;
            }
        }

        /// <summary>
        /// Both services are null until InitializeView resolves them from the container. Every
        /// handler and GetAllGatewayNamesExceptSelf uses them, so they must not run before that.
        /// </summary>
        private IRoamingBL RoamingBL { get; set; }
        private GatewaysController GatewaysController { get; set; }

        protected override void InitializeView()
        {
            RoamingBL = IoC.Resolve<IRoamingBL>();
            GatewaysController = IoC.Resolve<GatewaysController>();

            // OnGatewaySelectionChanged is the only place this class sets Context. This
            // subscription is what lets the view pick up its own publish in InitializeViewData,
            // provided this method has run first.
            EventAggregator.GetEvent<GatewaySelectionChangedEvent>().Subscribe(OnGatewaySelectionChanged);
        }


        protected override void InitializeViewData()
        {
            // The view model is resolved from the container, not held. Whatever selection it
            // carries at this moment becomes the view's starting gateway.
            GatewaysViewModel model = IoC.Resolve<GatewaysViewModel>();
            ExtendedGatewayDTO gateway = model.SelectedGateway;

            // With no selection nothing is published, so Context keeps its current value. If it is
            // null, GetViewActions returns an empty list.
            if (gateway != null)
            {
                Logger.TraceInfo("Initializing Gateways View Data");
                // Goes through the event aggregator rather than setting Context directly, so other
                // subscribers to GatewaySelectionChangedEvent hear the same selection.
                EventAggregator.GetEvent<GatewaySelectionChangedEvent>().Publish(gateway);
            }
        }


        protected override IList<ActionsPaneItemWrapper> GetViewActions()
        {
            // A new list is built on each call, so the action set always reflects the gateway held
            // in Context at that moment.
            List<ActionsPaneItemWrapper> taskList = new List<ActionsPaneItemWrapper>();

            // With no gateway in Context, the empty list is returned and no actions are shown.
            if (Context == null)
            {
                Logger.TraceInfo("Store changed to null");
            }
            else
            {
                Logger.TraceInfo("Gateway selection changed to '{0}'", Gateway.Name);

                #region General Settings

                // Labels the context actions with the gateway's name, so the menu shows which
                // gateway the actions apply to.
                SetContextActionsDisplayName(Gateway.Name);

                taskList.Add(ScopeNodeActionHelper.CreateAction(ChangeGeneralSettingsId, 
                                                                    Obrotro.DeliveryServices.Admin.
                                                                    Roaming.Gateways.Properties.Resources.
                                                                    GatewaysFormView_ChangeGeneralSettings_ActionName,
                                                                    Obrotro.DeliveryServices.Admin.Roaming.
                                                                    Gateways.Properties.Resources.
                                                                    GatewaysFormView_ChangeGeneralSettings_Description, 
                                                                    this, OnGeneralSettingsClick));

                #endregion

                // The appliance-management and silent-authentication actions are offered only when
                // both tests hold: the deployment is AccessController and the edition is
                // Enterprise. Any other combination gets just general settings, STA and remove.
                if ((Gateway.DeploymentType == DeploymentMode.AccessController) && (Gateway.Edition == AccessGateway.Enterprise))
                {
                    #region Cluster Nodes

                    taskList.Add(ScopeNodeActionHelper.CreateAction(ManageAppliancesId,
                                                                        Obrotro.DeliveryServices.Admin.Roaming.
                                                                        Gateways.Properties.Resources.
                                                                        GatewaysMainView_Actions_ManageAppliances, 
                                                                        Obrotro.DeliveryServices.Admin.Roaming.Gateways.
                                                                        Properties.Resources.
                                                                        GatewaysMainView_Actions_ManageAppliances_Description, 
                                                                        this, OnClusterNodesClick));

                    #endregion

                    #region Silent Authentication

                    taskList.Add(ScopeNodeActionHelper.CreateAction(EnableSilentAuthenticationId,
                                                                        Obrotro.DeliveryServices.Admin.
                                                                        Roaming.Gateways.Properties.Resources.
                                                                        GatewaysFormView_EnableSilentAuth_ActionName,
                                                                        Obrotro.DeliveryServices.Admin.Roaming.
                                                                        Gateways.Properties.Resources.
                                                                        GatewaysFormView_EnableSilentAuth_Description, 
                                                                        this, OnSilentAuthenticationClick));

                    #endregion
                }

                #region STA (Secure Ticket Authority) Servers

                // Added for every non-null gateway, whatever its deployment type or edition.
                taskList.Add(ScopeNodeActionHelper.
                                 CreateAction(SecureTicketAuthorityId,
                                              Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.
                                                  Resources.GatewaysFormView_SecureTicketAuthority,
                                              Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.
                                                  Resources.GatewaysFormView_SecureTicketAuthority_Desc, this,
                                              OnSecureTicketAuthorityClick));

                #endregion

                #region Remove Gatway

                // The separator is added just before Remove, so the removal action sits apart and
                // last in the list.
                taskList.Add(ScopeNodeActionHelper.CreateActionSeparator(GatewaysNodeSeparatorId));

                taskList.Add(ScopeNodeActionHelper.CreateAction(RemoveGatewayServerId,
                                                                    Obrotro.DeliveryServices.Admin.Roaming.Gateways.
                                                                    Properties.Resources.Gateways_RemoveAG, 
                                                                    Obrotro.DeliveryServices.Admin.Roaming.Gateways.
                                                                    Properties.Resources.GatewaysFormView_RemoveAG_Description, 
                                                                    this, OnRemoveGatewayClick));
                #endregion
            }

            return taskList;
        }


        #region Task Action Handlers (Used by GetViewActions)


        /// <summary>
        /// Change main configuration of the NetScaler Gateway appliance
        /// </summary>
        /// <param name="sender">Object sent</param>
        /// <param name="e">Arguments</param>
        private void OnGeneralSettingsClick(object sender, SyncActionEventArgs e)
        {
            // Reads Context through the Gateway property at click time, so the dialog works on
            // whichever gateway is selected when clicked, not the one present when the actions
            // were built.
            if (Gateway == null)
            {
                Logger.TraceInfo("OnGeneralSettingsClick with (null) param");
            }
            else
            {
                Logger.TraceInfo("Inside OnGeneralSettingsClick - Creating vm");
                // The dialog host is disposed by the using block whether the user confirms or
                // cancels.
                using (MMCDialogHost<ManageGeneralSettings, ManageGeneralSettingsViewModel> vm = new MMCDialogHost<ManageGeneralSettings,
                                                                                                                   ManageGeneralSettingsViewModel>())
                {
                    // The dialog gets a new ExtendedGatewayDTO built from Gateway, not the Context
                    // object itself as the other dialogs do. The object published after OK is this
                    // new instance.
                    ExtendedGatewayDTO gateway = new ExtendedGatewayDTO(Gateway);
                    vm.ViewModel.GatewayDTO = gateway;


                    // Built from the same new instance, so the name and ID used to exclude the
                    // gateway's own entry are those of the gateway being edited.
                    vm.ViewModel.GatewayNamesInUse = GetAllGatewayNamesExceptSelf(gateway);

                    vm.ViewModel.WindowTitle = Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.Resources.GatewaysFormView_ChangeGeneralSettings_ActionName;
                    // ShowDialog blocks until the dialog closes. Any result other than OK leaves
                    // the gateway list and subscribers untouched.
                    if (SnapIn.Console.ShowDialog(vm) == DialogResult.OK)
                    {
                        Logger.TraceInfo(String.Format(CultureInfo.CurrentCulture, "Inside OnGeneralSettingsClick - {0} - {1} - {2}", vm.ViewModel.GatewayDTO.Name, vm.ViewModel.GatewayDTO.Address, vm.ViewModel.GatewayDTO.DeploymentType));
                        // The configuration-changed event is published before the list refresh, so
                        // subscribers receive the edited DTO first.
                        EventAggregator.GetEvent<GatewayConfigurationChangedEvent>().Publish(vm.ViewModel.GatewayDTO);
                        GatewaysController.RefreshGatewaysList();
                    }
                }
            }
        }


        /// <summary>
        /// Edit the NetScaler Gateway for Secure Ticket Authority (STA) appliances.
        /// </summary>
        /// <param name="sender">Object sent</param>
        /// <param name="e">Arguments</param>
        private void OnSecureTicketAuthorityClick(object sender, SyncActionEventArgs e)
        {
            // A null Gateway makes the click a silent no-op, with no log entry, unlike
            // OnGeneralSettingsClick.
            if (Gateway != null)
            {
                Logger.TraceInfo("Inside OnSecureTicketAuthorityClick - Creating vm");
                using (MMCDialogHost<ManageSecureTicketAuthority, ManageSecureTicketAuthorityViewModel> vm = new MMCDialogHost<ManageSecureTicketAuthority, 
                                                                                                                               ManageSecureTicketAuthorityViewModel>())
                {
                    // Hands over the Context object itself rather than a new instance.
                    vm.ViewModel.GatewayDTO = Gateway;
                    vm.ViewModel.WindowTitle = Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.Resources.GatewaysFormView_ManageSTASettings;

                    if (SnapIn.Console.ShowDialog(vm) == DialogResult.OK)
                    {
                        // Only OK triggers a refresh. The handler itself publishes no event,
                        // unlike the general settings path.
                        GatewaysController.RefreshGatewaysList();
                    }
                }
            }
        }


        /// <summary>
        /// Fetches every gateway from the business layer and drops only the entries whose Name and
        /// ID both equal the given gateway's, then returns the remaining names. For example, with
        /// A(ID 1), B(ID 2) and A(ID 3) and self A(ID 1), the result is B and A: an entry sharing
        /// the name but not the ID stays in the list. Duplicate names among the others are kept,
        /// and RemoveAll alters the list GetGateways returned.
        /// </summary>
        private List<String> GetAllGatewayNamesExceptSelf(ExtendedGatewayDTO gateway)
        {
            //Get all the gateway objects
            List<GatewayDTO> gatewayDTOList = RoamingBL.GetGateways();

            //Remove self
            gatewayDTOList.RemoveAll(removeItem => removeItem.Name.Equals(gateway.Name) && removeItem.ID.Equals(gateway.ID));

            //Get the gateway names
            return gatewayDTOList.Select(elem => elem.Name).ToList();
        }

        /// <summary>
        /// Manage NetScaler Gateway nodes (Used by this class)
        /// </summary>
        /// <param name="sender">Object sent</param>
        /// <param name="e">Arguments</param>
        private void OnClusterNodesClick(object sender, SyncActionEventArgs e)
        {
            // Reached only for AccessController Enterprise gateways, since GetViewActions adds
            // this action for no other case.
            if (Gateway != null)
            {
                Logger.TraceInfo("Inside OnSecureTicketAuthorityClick - Creating vm");
                using (MMCDialogHost<ManageClusterNodes, ManageClusterNodesViewModel> vm = new MMCDialogHost<ManageClusterNodes,
                                                                                                             ManageClusterNodesViewModel>())
                {
                    // The title is set before the DTO here, the reverse of the other handlers.
                    // Both are assigned before ShowDialog, so the dialog sees both.
                    vm.ViewModel.WindowTitle = Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.Resources.ManageAppliancesDialog_Title;
                    vm.ViewModel.GatewayDTO = Gateway;
                    if (SnapIn.Console.ShowDialog(vm) == DialogResult.OK)
                    {
                        GatewaysController.RefreshGatewaysList();
                    }
                }
            }            
        }


        /// <summary>
        /// Manage silent authentication configurations on the NetScaler Gateway appliances
        /// </summary>
        /// <param name="sender">Object sent</param>
        /// <param name="e">Arguments</param>
        private void OnSilentAuthenticationClick(object sender, SyncActionEventArgs e)
        {
            // Like the appliances action, this is only offered for AccessController Enterprise
            // gateways.
            if (Gateway != null)
            {
                using (MMCDialogHost<ManageSilentAuthentication, ManageSilentAuthenticationViewModel> vm = new MMCDialogHost<ManageSilentAuthentication,
                                                                                                                             ManageSilentAuthenticationViewModel>())
                {
                    vm.ViewModel.GatewayDTO = Gateway;
                    vm.ViewModel.WindowTitle = Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.Resources.GatewaysFormView_ManageSilentAuthentication;
                    if (SnapIn.Console.ShowDialog(vm) == DialogResult.OK)
                    {
                        GatewaysController.RefreshGatewaysList();
                    }
                }
            }
        }


        /// <summary>
        /// Called when user clicks 'Remove Gateway' Action in the 'Gateways' Node.<br/>
        /// Shows the confirmation prompt.<br/>
        /// Calls RoamingBL to remove the gateway.<br/>
        /// Refreshes the gateways list.
        /// </summary>
        /// <param name="sender">Specifies the standard event argument</param>
        /// <param name="e">Specifies the standard event argument</param>
        private void OnRemoveGatewayClick(object sender, SyncActionEventArgs e)
        {
            // A null Gateway returns at once, before the business layer is queried.
            if (Gateway == null)
            {
                return;
            }
            Logger.TraceInfo("Inside OnRemoveGatewayClick ");

            //check if there are any stores which are using this gateway
            //if no store is using this gateway, then proceed with existing code
            //if any stores are using this then show the confirm dialog stating store name that is using this and return
            IDictionary<string, string> result = RoamingBL.GetServicesUsingGateway(Gateway.ID);

            //lets assume remove was not success..and user will have to retry
            bool removeSuccess = false;

            //if any store exist, inform about all the store names and return
            if (result != null && result.Count > 0)
            {
                // This branch runs when at least one service uses the gateway. A null or empty
                // dictionary goes to the plain confirmation instead.
                Logger.TraceInfo(String.Format(CultureInfo.CurrentCulture, "GatewaysController.RemoveGateway: Gateway '{0}' is associated with one or more stores", Gateway.Name));


                // Even in this branch, OK on the in-use dialog sets removeSuccess, so the gateway
                // is still removed after the user has seen which services use it.
                using (MMCDialogHost<ConfirmDeleteGatewayInUse, ConfirmDeleteGatewayViewModel> vm = new MMCDialogHost<ConfirmDeleteGatewayInUse, ConfirmDeleteGatewayViewModel>())
                {
                    vm.ViewModel.WindowTitle = Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.Resources.Gateways_RemoveAG;
                    // Both branches format the same confirmation resource with the gateway name.
                    // Only the description and the dialog type differ.
                    vm.ViewModel.Title = string.Format(CultureInfo.CurrentCulture, Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.
                                                                                       Resources.GatewaysController_RemoveGateway_Confirm, Gateway.Name);

                    vm.ViewModel.Message = Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.Resources.RemoveGatewayServerDialog_Description;
                    vm.ViewModel.Icon = CustomMessageBoxIcon.Warning;

                    // Only the dictionary's values are shown in the dialog's list; the keys are
                    // not used here.
                    foreach (string item in result.Values)
                    {
                        vm.ViewModel.ServiceUseList.Add(item);
                    }

                    if (SnapIn.Console.ShowDialog(vm) == DialogResult.OK)
                    {
                        removeSuccess = true;
                    }
                }
            }
            else
            {

                Logger.TraceInfo(String.Format(CultureInfo.CurrentCulture, "GatewaysController.RemoveGateway: '{0}' is not associated with any store.", Gateway.Name));

                //since gateway is not used by any store, we can delete and no warning is required
                string message = String.Format(CultureInfo.CurrentCulture, Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.Resources.GatewaysController_RemoveGateway_Confirm, Gateway.Name);
                // The plain confirmation offers OK and Cancel with a warning icon, shown over
                // SnapIn.
                CustomMessageBoxResult customMessageBoxResult =
                    MessageBoxProvider.Show(message, Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.Resources.ConfirmDeleteGateway_RemoveGateway_Confirm_Description,
                                            Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.Resources.Gateways_RemoveAG, 
                                            CustomMessageBoxButton.OKCancel, CustomMessageBoxIcon.Warning, SnapIn);
                // Only an OK result counts as consent. Cancel, or closing the box any other way,
                // leaves removeSuccess false.
                removeSuccess = customMessageBoxResult == CustomMessageBoxResult.OK;
            }

            // The same log line covers declining either the in-use dialog or the plain
            // confirmation.
            if (!removeSuccess)
            {
                Logger.TraceInfo("GatewaysController.RemoveGateway: User cancelled operation");
            }
            else
            {
                // Removal happens before the refresh, so the refreshed list no longer includes the
                // removed gateway if RemoveGateway succeeded.
                RoamingBL.RemoveGateway(Gateway);
                GatewaysController.RefreshGatewaysList();
            }            
        }


        #endregion

        #region EventHanlders

        /// <summary>
        /// Handles GatewaySelectionChangedEvent published from GatewaysNodeView.
        /// Sets the view's context to the selected gateway.
        /// </summary>
        /// <param name="gatewayDTO">Specifies the gateway (publication that has been changed.)</param>
        private void OnGatewaySelectionChanged(ExtendedGatewayDTO gatewayDTO)
        {
            // Stores the published gateway, including null, as the view's Context. The Gateway
            // property and every action handler read from it.
            Context = gatewayDTO;
        }
        #endregion

    }
}
