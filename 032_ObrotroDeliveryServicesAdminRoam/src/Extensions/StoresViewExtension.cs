/*
 * Extends a store's view in the management console with actions and an overview entry for
 * advertising, remote access, receiver updates and provisioning-file export.
 * InitializeViewExtension stores the view and resolves a StoreConfigRemoteAccessController from
 * the container. The instance members read the store summary from the view's context, and most of
 * them act through that controller. Handlers either change the published state, export a file, or
 * open a dialog. When a dialog is closed with OK, the result is passed on by publishing an event
 * on a static event aggregator that is resolved only when first needed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Controller;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Dialogs.EnableRemoteAccess;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Dialogs.ManageReceiverUpdates;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;
using StoreSiteSummary = Obrotro.DeliveryServices.Admin.Stores.Model.StoreSiteSummary;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Extensions
{
    using Microsoft.Practices.Composite.Events;

    using RoamingModel.DTO;
    using RoamingModel.Events;
    using ViewModels;

    using Properties;

    [PluggableScopeNodeViewExtension]
    public class StoresViewExtension : IPluggableScopeNodeViewExtension
    {
        /// <summary>
        /// Identifier of the remote-access action; public, like the other action ids, so other code
        /// can refer to the same actions.
        /// </summary>
        public const string ConfigureRemoteAccessActionId = "ConfigureRemoteAccess";

        public const string ExportStoreProvisioningFileActionId = "ExportStoreProvisioningFile"; 
        public const string AdvertiseStoreActionId = "AdvertiseStore";
        public const string HideStoreActionId = "HideStore";
        public const string ActionSeparatorId = "StoresViewActionSeparator";
        public const string ManageReceiverUpdatesActionId = "ManageReceiverUpdates";

        private static IEventAggregator eventAggregator;

        /// <summary>
        /// Resolved from IoC on first use and cached in a static field, so all instances share one
        /// aggregator.
        /// </summary>
        private static IEventAggregator EventAggregator
        {
            get { return eventAggregator ?? (eventAggregator = IoC.Resolve<IEventAggregator>()); }
        }

        private IPluggableScopeNodeView ScopeNodeView { get; set; }
        private StoreConfigRemoteAccessController Controller { get; set; }
        /// <summary>
        /// Casts the view context; this throws if the context is some other type, and ScopeNodeView
        /// must be set first.
        /// </summary>
        public StoreSiteSummary StoreSummary
        {
            get { return (StoreSiteSummary)ScopeNodeView.Context; }
        }

        /// <summary>
        /// Authentication site summary of the owning StoresNode; the cast throws if the view
        /// belongs to another node type.
        /// </summary>
        private SiteSummaryBase AuthSummary
        {
            get { return ((StoresNode) ScopeNodeView.PluggableScopeNode).AuthContext; }
        }

        /// <summary>
        /// Must run before the instance members, since they all read ScopeNodeView or Controller.
        /// </summary>
        public void InitializeViewExtension(IPluggableScopeNodeView pluggableScopeNodeView)
        {
            ScopeNodeView = pluggableScopeNodeView;
            Controller = IoC.Resolve<StoreConfigRemoteAccessController>();
        }

        public IList<ActionsPaneItemWrapper> GetViewExtensionActions()
        {
            IList<ActionsPaneItemWrapper> list = new List<ActionsPaneItemWrapper>();
            // Without a view or a store context the list stays empty, so no actions are offered.
            if (ScopeNodeView != null && ScopeNodeView.Context != null)
            {
                // Only one of Hide and Advertise is added, chosen by the current published state;
                // the list is built fresh on each call.
                if (IsStoreAdvertised())
                {
                    list.Add(ScopeNodeActionHelper.CreateAction(
                                HideStoreActionId,
                                Resources.StoresViewExtension_HideStore_ActionName,
                                Resources.StoresViewExtension_HideStore_ActionDescription,
                                "ManageDeliveryControllers",
                                true, null,
                                HideStore)
                    );
                }
                else
                {
                    list.Add(ScopeNodeActionHelper.CreateAction(
                                AdvertiseStoreActionId,
                                Resources.StoreViewExtension_AdvertiseStore,
                                Resources.StoreViewsExtension_AdvertiseStore_Description,
                                "ManageDeliveryControllers",
                                true, null,
                                AdvertiseStore)
                    );
                }

                // Separates the publish toggle from the remaining actions.
                list.Add(ScopeNodeActionHelper.CreateActionSeparator(ActionSeparatorId, "ManageDeliveryControllers", true));

                list.Add(ScopeNodeActionHelper.CreateAction(
                                ConfigureRemoteAccessActionId,
                                Resources.StoresViewExtension_CfgRemoteAccess_ActionName,
                                Resources.StoreViewsExtension_CfgRemoteAccess_ActionDescription,
                                "ManageDeliveryControllers",
                                false, null,
                                ConfigureRemoteAccess)
                );

                list.Add(ScopeNodeActionHelper.CreateAction(ManageReceiverUpdatesActionId,
                                                            Resources.ManageReceiverUpdates_ActionDisplayName_Text,
                                                            Resources.ManageReceiverUpdates_ActionDescription_Text,
                                                            "FendaVia", true,
                                                            null, OnManageReceiverUpdates));

                list.Add(ScopeNodeActionHelper.CreateAction(
                                ExportStoreProvisioningFileActionId,
                                Resources.StoresViewExtension_ExportStoreProvisioningFile_ActionName,
                                Resources.StoresViewExtension_ExportStoreProvisioningFile_ActionDescription,
                                "FendaVia",
                                false, null,
                                ExportProvisioningFile)
                );
            }

            return list;
        }

        public IList<KeyValueListItem> GetExtensionOverviewItems()
        {
            IList<KeyValueListItem> itemList = new List<KeyValueListItem>();
            // Always yields exactly one row, Advertised, with the yes or no text.
            if (IsStoreAdvertised())
            {
                itemList.Add(new KeyValueListItem(Resources.SummaryItem_Advertised, Resources.SummaryItem_AdvertisedYes, false));
            }
            else
            {
                itemList.Add(new KeyValueListItem(Resources.SummaryItem_Advertised, Resources.SummaryItem_AdvertisedNo, false));
            }
            return itemList;
        }

        /// <summary>
        /// Asks the controller whether the store in the view context is published; this is the
        /// state the UI labels as advertised.
        /// </summary>
        private bool IsStoreAdvertised()
        {
            StoreSiteSummary storeSummary = (StoreSiteSummary)ScopeNodeView.Context;
            return Controller.IsAccountPublished(storeSummary);
        }

        private void OnManageReceiverUpdates(object sender, SyncActionEventArgs args)
        {
            ManageReceiverUpdates(StoreSummary, Controller);
        }

        /// <summary>
        /// Static and internal, so other code can open the dialog without a view instance. With a
        /// controller, the dialog is shown through that controller's snap-in console; with null it
        /// is shown on its own. The using block disposes the host whether or not the user confirms.
        /// </summary>
        internal static void ManageReceiverUpdates(StoreSiteSummary storeSiteSummary,
                                                   StoreConfigRemoteAccessController controller)
        {
            using (var dialog = new MMCDialogHost<ManageReceiverUpdatesDialog, ManageReceiverUpdatesViewModel>())
            {
                dialog.ViewModel.StoreSummary = storeSiteSummary;

                // Show the dialog
                DialogResult result = controller != null
                                          ? controller.SnapIn.Console.ShowDialog(dialog)
                                          : dialog.ShowDialog();
                // On any result other than OK, nothing is published.
                if (result == DialogResult.OK)
                {
                    // Requests a refresh tagged with the name "Authentication" instead of updating
                    // any data directly.
                    EventAggregator.GetEvent<RequestRefreshEvent>().Publish(new ServiceEventArgs("Authentication"));
                }
            }
        }

        private void ConfigureRemoteAccess(object sender, SyncActionEventArgs args)
        {
            // Reads StoreSummary.IISSiteDetails, so this needs a store context.
            Logger.TraceInfo("StoresViewExtension.ConfigureRemoteAccess: {0}", StoreSummary.IISSiteDetails.FriendlyName);

            // The gateways come from the StoresNodeExtension attached to the same scope node. If
            // there is none, the handler logs and returns before any dialog is built.
            var storesNodeExtension = ((IPluggableScopeNodeOperation)ScopeNodeView.PluggableScopeNode).NodeExtensions.OfType<StoresNodeExtension>().FirstOrDefault();
            if (storesNodeExtension == null)
            {
                Logger.TraceError("StoresViewExtension.ConfigureRemoteAccess: No storesNodeExtension.");
                return;
            }

            // Disposed in the finally block, so the host is released even if setup or the dialog
            // throws.
            var dialog = new MMCDialogHost<EnableRemoteAccessDialog, EnableRemoteAccessDialogViewModel>();
            try
            {
                //Set up all the data to pass in to the Remote Access Page
                dialog.ViewModel.WindowTitle = Resources.RemoteAccess_EnableRemoteAccess;
                dialog.ViewModel.OkText = Resources.StoreConfigRemoteAccessController_OK;
                dialog.ViewModel.RemoteAccessViewModel.AuthSiteSummary = AuthSummary;
                dialog.ViewModel.RemoteAccessViewModel.StoreSiteSummary = StoreSummary;

                //Set up the gateways previously selected for this store
                dialog.ViewModel.RemoteAccessViewModel.SetGateways(storesNodeExtension.Gateways.Cast<GatewayDTO>().ToList());
                // Called only after both summaries and the gateway list have been set on the view
                // model.
                dialog.ViewModel.RemoteAccessViewModel.GetStoreGateways();

                //Show the dialog
                if (ScopeNodeView.PluggableScopeNode.ScopeNode.SnapIn.Console.ShowDialog(dialog) == DialogResult.OK)
                {
                    // Maps the dialog's selections back by ID to the extension's own gateway
                    // objects. For example, selected IDs 2 and 5 yield the two ExtendedGatewayDTO
                    // entries with those IDs, in selection order.
                    List<ExtendedGatewayDTO> newGateWayDtoList = new List<ExtendedGatewayDTO>();
                    foreach (var selectedGateway in dialog.ViewModel.RemoteAccessViewModel.SelectedGatewaysList)
                    {
                        var matchingGateway = storesNodeExtension.Gateways.FirstOrDefault(gw => gw.ID == selectedGateway.ID);
                        newGateWayDtoList.Add(matchingGateway);
                    }
                    // The new association is not saved here; it is published for subscribers of
                    // GatewaysAssociationChangedEvent to act on.
                    EventAggregator.GetEvent<GatewaysAssociationChangedEvent>().Publish(newGateWayDtoList);
                }
            }
            finally
            {
                if (dialog != null) dialog.Dispose();
            }
        }

        private void ExportProvisioningFile(object sender, SyncActionEventArgs args)
        {
            // Passes the controller's own snap-in along with the store summary.
            Controller.OpenExportProvisioningFile(StoreSummary, Controller.SnapIn);
        }

        private void HideStore(object sender, SyncActionEventArgs e)
        {
            // Unpublishes the store in the view context through the controller.
            Controller.SetPublishStatus(StoreSummary,false);
        }

        private void AdvertiseStore(object sender, SyncActionEventArgs e)
        {
            // Publishes the store in the view context through the controller.
            Controller.SetPublishStatus(StoreSummary, true);
        }
    }
}
