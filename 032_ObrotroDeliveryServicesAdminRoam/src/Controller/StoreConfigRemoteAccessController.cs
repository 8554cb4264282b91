/*
 * Drives the console dialogs that export receiver provisioning files for one or several stores,
 * and the dialog that hides or advertises a store, reading and writing through the lazily resolved
 * IRoamingBL. The single-store path builds an expandable message box from the store's service,
 * gateway refs and beacons. The multi-store path lists stores in a checkbox dialog and re-checks
 * the checked set on every checkbox change through OnDisplayItemPropertyChanged. Both paths end in
 * ExportFile, which asks for a target file and writes the exported service records as XML. The
 * multi-store state (association list, checked names and dialog property) lives only for the
 * duration of OpenExportAllProvsioningFile and is reset in its finally block, so the controller
 * handles one multi-store dialog at a time.
 */
namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Controller
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using Obrotro.Console.CommonControls;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CheckBoxListMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox;
    using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Model;
    using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels;
    using Obrotro.DeliveryServices.Admin.RoamingModel;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Comparers;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
    using Microsoft.ManagementConsole;

    /// <summary>
    /// Instance state is shared between the multi-store dialog method and its checkbox handlers.
    /// SnapIn is a settable property read only by SetPublishStatus, whereas the export methods take
    /// the snap-in as a parameter.
    /// </summary>
    public class StoreConfigRemoteAccessController
    {
        #region Private Variables
        /// <summary>
        /// Holds one entry per store passed to OpenExportAllProvsioningFile.
        /// AssociateStoreAndGateways fills it, IsStoreExportAllowed(string) searches it by store
        /// name, and it is emptied again when the dialog method finishes.
        /// </summary>
        private readonly List<StoreGatewaysAssociation> storeGatewaysAssociation;
        /// <summary>
        /// Names of the currently checked stores in the multi-store dialog, taken from each item's
        /// first display value. A name is added once per check and one occurrence is removed per
        /// uncheck.
        /// </summary>
        private readonly List<string> selectedStores;
        /// <summary>
        /// Backing field for the RoamingBL property; it stays null until first use.
        /// </summary>
        private IRoamingBL roamingBL;
        #endregion

        #region Constructor
        public StoreConfigRemoteAccessController()
        {
            Logger.TraceInfo("StoreConfigRemoteAccessController Constructor called");
            // Resolved at construction, unlike RoamingBL; SetPublishStatus publishes the refresh
            // request on it.
            EventAggregator = IoC.Resolve<Microsoft.Practices.Composite.Events.IEventAggregator>();
            storeGatewaysAssociation = new List<StoreGatewaysAssociation>();
            selectedStores = new List<string>();
        }
        #endregion

        #region Properties
        public IRoamingBL RoamingBL
        {
            // Resolves the business layer from the container on first access and caches it, so
            // every later call in this controller uses the same instance.
            get { return roamingBL ?? (roamingBL = IoC.Resolve<IRoamingBL>()); }
        }

        public Microsoft.Practices.Composite.Events.IEventAggregator EventAggregator { get; private set; }

        /// <summary>
        /// Used as the owner of the publish-status confirmation box; if it has not been set, null
        /// is passed through as is.
        /// </summary>
        public NamespaceSnapInBase SnapIn
        {
            get;
            set;
        }

        /// <summary>
        /// Set only while OpenExportAllProvsioningFile runs, so the checkbox handlers can reach the
        /// open dialog. It is null at other times, which SetExportDialog and
        /// ClearExportDialogInfoMessage check before touching it.
        /// </summary>
        private MMCDialogHost<CheckBoxListMessageBox, CheckBoxListMessageBoxViewModel> ExportAllProvisiongFileForm { get; set; }

        #endregion

        #region Public Mehods
        /// <summary>
        /// Show Export provisioning file dialog for selected store
        /// </summary>
        /// <param name="storeSiteSummary">store site summary.</param>
        /// <param name="snapIn">console namespace snap-ins.</param>
        public void OpenExportProvisioningFile(StoreSiteSummary storeSiteSummary, NamespaceSnapInBase snapIn)
        {
            // The store's IIS site details give the service reference. A null service yields an
            // empty gateway list, which sends the dialog down the no-gateway branch.
            var serviceRef = storeSiteSummary.IISSiteDetails.GetServiceRef();
            var service = RoamingBL.GetService(serviceRef);
            var gatewayRefDtos = service != null ? service.GatewayRefs : new List<GatewayRefDto>();

            using (var messageBox = new MMCDialogHost<ExpandableMessageBox, ExpandableMessageBoxViewModel>())
            {
                messageBox.ViewModel.WindowTitle = Properties.Resources.StoreConfigRemoteAccessController_ExportProvisioningFile;
                messageBox.ViewModel.Title = Properties.Resources.StoreConfigRemoteAccessController_ExportProvisioningFile;
                messageBox.ViewModel.Description = Properties.Resources.StoreConfigRemoteAccessController_ExportProvisioningFile_Description;
                messageBox.Text = Properties.Resources.StoreConfigRemoteAccessController_ExportProvisioningFile;
                messageBox.ViewModel.OkText = Properties.Resources.StoreConfigRemoteAccessController_Export;

                // With no gateway refs, export is allowed straight away. The content carries only
                // the store, and a warning advises setting up remote access.
                if (gatewayRefDtos.Count == 0)
                {
                    // if no gateway association show export warning.
                    messageBox.ViewModel.OkButtonEnabled = true;
                    messageBox.ViewModel.Content = new StoreCfgExportProvFileExpandableViewModel(storeSiteSummary, null, null, null, null);
                    messageBox.ViewModel.InfoMessageText = Properties.Resources.StoreConfigRemoteAccessController_SetupRemoteAccess;
                    messageBox.ViewModel.InfoMessageIcon = Icon.Warning;
                }
                else
                {
                    // OK starts disabled and is only enabled below when enough external beacons
                    // exist.
                    messageBox.ViewModel.OkButtonEnabled = false;
                    // Maps gateway ID to name so refs can be shown by name. ToDictionary throws if
                    // GetGateways returns two gateways with the same ID.
                    var gatewayNameLookup = RoamingBL.GetGateways().ToDictionary(gw => gw.ID, gw => gw.Name);
                    // The default gateway is the first default ref whose ID resolves to a non-null
                    // name. Refs that resolve to null are skipped, and if none remain the value is
                    // null.
                    var defaultRemoteAccessGateway =
                        gatewayRefDtos.Where(gwRef => gwRef.Default).Select(gwRef => gatewayNameLookup.GetOrDefault(gwRef.RefId)).FirstOrDefault(name => name != null);
                    // Non-default refs become the list of additional gateway names, again dropping
                    // refs with no resolved name.
                    var remoteAccessGateways = gatewayRefDtos.Where(gwRef => !gwRef.Default).Select(gwRef => gatewayNameLookup.GetOrDefault(gwRef.RefId)).Where(name => name != null).ToList();
                    var internalBeacons = service != null ? service.InternalBeacons : new List<BeaconDTO>();
                    var externalBeacons = service != null ? service.ExternalBeacons : new List<BeaconDTO>();

                    // Export is allowed only when the external beacon count reaches
                    // StoreGatewaysAssociation.MinExternalBeaconsCount; a null list counts as not
                    // enough.
                    if (externalBeacons != null && externalBeacons.Count >= StoreGatewaysAssociation.MinExternalBeaconsCount)
                    {
                        Logger.TraceInfo("External beacons defined");
                        messageBox.ViewModel.Content = new StoreCfgExportProvFileExpandableViewModel(storeSiteSummary, defaultRemoteAccessGateway, remoteAccessGateways, internalBeacons, externalBeacons);
                        messageBox.ViewModel.OkButtonEnabled = true;
                    }
                    else
                    {
                        Logger.TraceInfo("External beacons not defined or less than 2");
                        // Without enough external beacons, the content shows only the store with
                        // its access text set to the public-access resource. The OK button stays
                        // disabled, so this dialog cannot end in an export.
                        var accessFilterTextViewModel = new StoreCfgExportProvFileExpandableViewModel(storeSiteSummary, null, null, null, null)
                                                            {
                                                                Access = Properties.Resources.StoreDisplayDTO_StoreAccessPublic
                                                            };
                        Logger.TraceInfo("Access Text: {0}", accessFilterTextViewModel.Access);
                        messageBox.ViewModel.Content = accessFilterTextViewModel;
                        messageBox.ViewModel.InfoMessageText = Properties.Resources.StoreConfigRemoteAccessController_SetupRemoteAccessExtBeaconsNotDefined;
                        messageBox.ViewModel.InfoMessageIcon = Icon.StopError;
                    }
                }

                // Export runs only on OK and reuses the multi-store export with a one-item list.
                if (DisplayDialog(messageBox, snapIn) == DialogResult.OK)
                {
                    ExportFile(new List<StoreSiteSummary> { storeSiteSummary }, snapIn);
                }
            }
        }

        /// <summary>
        /// Show export provisioning dialog box witch all the stores in the list.
        /// </summary>        
        /// <param name="snapIn">console namespace snap-ins.</param>
        /// <param name="storesList">Stores list.</param>
        /// <remarks> User can select multiple stores from the dialog </remarks>
        public void OpenExportAllProvsioningFile(NamespaceSnapInBase snapIn, List<StoreSiteSummary> storesList)
        {
            MMCDialogHost<CheckBoxListMessageBox, CheckBoxListMessageBoxViewModel> MultiProvFileDialog;
            try
            {
                // Stored in the property before anything else so that
                // OnDisplayItemPropertyChanged, which fires while the dialog is open, can update
                // its message and OK button.
                ExportAllProvisiongFileForm = new MMCDialogHost<CheckBoxListMessageBox, CheckBoxListMessageBoxViewModel>();
                MultiProvFileDialog = ExportAllProvisiongFileForm;
                MultiProvFileDialog.ViewModel.WindowTitle = Properties.Resources.Export_MultiStore_ProvisioningFile_WindowTitle;
                MultiProvFileDialog.ViewModel.Title = Properties.Resources.Export_MultiStore_ProvisioningFile_DialogTitle;
                MultiProvFileDialog.ViewModel.Description = Properties.Resources.StoreConfigRemoteAccessController_SelectMultipleStores;
                MultiProvFileDialog.ViewModel.OkText = Properties.Resources.StoreConfigRemoteAccessController_Export;
                // OK stays disabled until a checkbox change selects at least one store and all
                // selected stores pass IsStoreExportAllowed.
                MultiProvFileDialog.ViewModel.OkButtonEnabled = false;

                // Must run before the items are built, because the list shown in the dialog is
                // taken from storeGatewaysAssociation, not from storesList directly.
                AssociateStoreAndGateways(storesList);

                var items = new List<object>();
                // get the store display DTO and add to items.
                if (storesList.Count > 0)
                {
                    // Items are the association stores ordered by name with NaturalStringComparer.
                    // If the list is empty, no dialog is shown and nothing is exported.
                    storeGatewaysAssociation.Select(assoc => assoc.Store).OrderBy(elem => elem.Name, new NaturalStringComparer()).ForEach(items.Add);
                    MultiProvFileDialog.ViewModel.Items = items;

                    // add handler to the property changed for checkbox
                    foreach (CheckBoxListItemViewModel vm in MultiProvFileDialog.ViewModel.DisplayItems)
                    {
                        // Hooking each display item means every check or uncheck re-evaluates
                        // whether export may proceed. These subscriptions are removed in the
                        // finally block.
                        vm.PropertyChanged += OnDisplayItemPropertyChanged;
                    }

                    if (DisplayDialog(MultiProvFileDialog, snapIn) == DialogResult.OK)
                    {
                        // get the where checkbox is true.           
                        var filterList = new List<StoreSiteSummary>();
                        var checkedItems = MultiProvFileDialog.ViewModel.DisplayItems;
                        // DisplayItems are read by index and matched to Items at the same index,
                        // so this relies on the display items keeping the order of Items. Each
                        // checked item contributes its StoreDisplayDTO's site summary, in display
                        // order.
                        for (var index = 0; index < checkedItems.Count; index++)
                        {
                            var item = checkedItems[index];
                            if (item.IsChecked)
                            {
                                Logger.TraceInfo("Store selected index :" + index);
                                var selectedDto = (StoreDisplayDTO)MultiProvFileDialog.ViewModel.Items[index];
                                filterList.Add(selectedDto.StoreSiteSummary);
                            }
                        }

                        ExportFile(filterList, snapIn);
                    }
                }
            }
            finally
            {
                // remove the handler to the property changed for checkbox
                foreach (CheckBoxListItemViewModel vm in ExportAllProvisiongFileForm.ViewModel.DisplayItems)
                {
                    // Unhooks the handlers, drops the dialog reference and clears both lists, so
                    // the next call starts from empty state whether the dialog was confirmed,
                    // cancelled or left by an exception.
                    vm.PropertyChanged -= OnDisplayItemPropertyChanged;
                }

                ExportAllProvisiongFileForm = null;
                storeGatewaysAssociation.Clear();
                selectedStores.Clear();
            }
        }

        /// <summary>
        /// Check whether the store is publish.
        /// </summary>
        /// <param name="siteSummary">Store Site Summary.</param>
        /// <returns>True if the store is advertised.</returns>
        public bool IsAccountPublished(StoreSiteSummary siteSummary)
        {
            // A null summary counts as not published.
            if (siteSummary == null)
            {
                Logger.TraceInfo("IsAccountPublished: SiteSummary was null");
                return false;
            }

            var accountDetails = GetAccountInformation(siteSummary);

            // A missing account is reported as published.
            if(accountDetails == null)
            {
                Logger.TraceInfo("unable to obtain account information for store {0}", siteSummary.IISSiteDetails.FriendlyName);
                return true; // should not happen
            }

            Logger.TraceInfo("Account Details: [Name: {0}] [Description: {1}] [Published: {2}]", accountDetails.Name, accountDetails.Description, accountDetails.Published);
            return accountDetails.Published;
        }

        /// <summary>
        /// Hide / publish a store.
        /// </summary>
        /// <param name="siteSummary">Store Site Summary.</param>
        /// <param name="status">Published / not published.</param>
        public void SetPublishStatus(StoreSiteSummary siteSummary, bool status)
        {
            // The confirmation wording, title and button text follow the account's current
            // Published value, not the requested status. A published store gets the hide texts;
            // otherwise the advertise texts are used.
            var accountDetails = GetAccountInformation(siteSummary);

            var message = accountDetails.Published
                        ? string.Format(Properties.Resources.HideStoreViewModel_Message, siteSummary.IISSiteDetails.FriendlyName)
                        : string.Format(Properties.Resources.AdvertiseStoreViewModel_Message, siteSummary.IISSiteDetails.FriendlyName);
            var title = accountDetails.Published ? Properties.Resources.HideStoreViewModel_Title : Properties.Resources.AdvertiseStoreViewModel_Title;
            var messageBoxBtn = accountDetails.Published ? Properties.Resources.HideStoreViewModel_OkBtn : Properties.Resources.AdvertiseStoreViewModel_OkBtn;
            var msgBox = IoC.Resolve<IMessageBoxProvider>();

            // Anything other than Ok leaves the account unchanged.
            var result = msgBox.Show(message, title, CustomMessageBoxButton.OkCancel, messageBoxBtn, CustomMessageBoxIcon.Information, SnapIn);

            if (result != CustomMessageBoxResult.Ok)
            {
                return;
            }

            Logger.TraceInfo("Changing Published Status of Store {0} to {1} from {2}", siteSummary.IISSiteDetails.FriendlyName, status, accountDetails.Published);
            // The requested status is stored only after confirmation, even if it equals the
            // current value.
            accountDetails.Published = status;

            // The refresh request is published only after UpdateAccount returns, so the Stores
            // node reloads with the saved value.
            RoamingBL.UpdateAccount(accountDetails);

            // Request the scope node refresh as the published status has been saved.
            EventAggregator.GetEvent<RequestRefreshEvent>().Publish(new ServiceEventArgs("Stores"));
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Get the account information associated with the given storesite summary.
        /// </summary>
        /// <param name="siteSummary">StoreSiteSummary.</param>
        /// <returns>Account Information.</returns>
        private AccountDto GetAccountInformation(StoreSiteSummary siteSummary)
        {
            // Both IsAccountPublished and SetPublishStatus come through here. The account is
            // looked up from the store's service reference, via the business layer.
            var serviceRef = siteSummary.IISSiteDetails.GetServiceRef();
            Logger.TraceInfo("ServiceRef for Store {0} is {1}", siteSummary.IISSiteDetails.FriendlyName, serviceRef);

            var account = RoamingBL.GetAccountFromService(serviceRef);
            return account;
        }
        
        /// <summary>
        /// Export Provisioning file.
        /// </summary>
        /// <param name="storeSiteSummary">Selected store site summaries.</param>
        /// <param name="snapIn">console namespace snap-ins.</param>
        private void ExportFile(IEnumerable<StoreSiteSummary> storeSiteSummary, NamespaceSnapInBase snapIn)
        {
            // The save dialog proposes "ReceiverConfig" as the file name and preselects the first
            // entry of the resource filter.
            var saveFileDialog = new SaveFileDialog
                                {
                                    FileName = "ReceiverConfig",
                                    Filter = Properties.Resources.StoreConfigRemoteAccessController_ExportFileFilter,
                                    FilterIndex = 1
                                };

            // Shown through the MMC console when a snap-in is given, otherwise as a plain modal
            // dialog. Cancelling ends the export with no file opened.
            var result = snapIn != null ? snapIn.Console.ShowDialog(saveFileDialog) : saveFileDialog.ShowDialog();
            if (result != DialogResult.OK)
            {
                return;
            }

            // The chosen file is opened before the records are fetched. The using block disposes
            // the stream after the XML is written.
            using (var stream = saveFileDialog.OpenFile())
            {
                // All stores are exported in one call, with one service reference per store in
                // input order.
                var serviceRecords = RoamingBL.ExportServiceRecords(storeSiteSummary.Select(elem => elem.IISSiteDetails.GetServiceRef()).ToList());
                XmlFormatter<Services>.Format(serviceRecords, stream, null);
            }
        }

        /// <summary>
        /// Display the dialog box for the given snapin.
        /// </summary>
        /// <param name="dialog">dialog</param>
        /// <param name="snapIn">console namespace snap-ins.</param>
        /// <returns>Dialog Result</returns>
        private static DialogResult DisplayDialog(MMCDialogFormBase dialog, NamespaceSnapInBase snapIn)
        {
            Logger.TraceInfo("DisplayDialog Called");
            // Makes the same console-or-standalone choice as ExportFile does for the save dialog.
            var result = snapIn != null ? snapIn.Console.ShowDialog(dialog) : dialog.ShowDialog();
            Logger.TraceInfo("DisplayDialog Result: {0}", result);
            return result;
        }
        
        private void OnDisplayItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Logger.TraceInfo("OnDisplayItemPropertyChanged called. Property Changed: {0}", e.PropertyName);
            // Only IsChecked changes matter. The property name is compared ignoring case, and any
            // other notification returns early.
            if (!e.PropertyName.Equals("IsChecked", StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }
                
            var itemViewModel = sender as CheckBoxListItemViewModel;
            if (itemViewModel ==  null)
            {
                return;
            }

            Logger.TraceInfo("Sender Details: {0} ", itemViewModel);
            // The store name is the item's first display value. It has to equal
            // StoreDisplayDTO.Name exactly for IsStoreExportAllowed to find the association.
            var storeName = ((CheckBoxListItemViewModel) sender).DisplayPropertyValues[0];
            if (itemViewModel.IsChecked)
            {
                selectedStores.Add(storeName); // add to list.
            }
            else
            {
                // Removes a single occurrence by index; a name not in the list (index -1) is
                // logged and ignored.
                var index = selectedStores.IndexOf(storeName); // remove from list.
                Logger.TraceInfo("Removing '{0}' from the list, found at index '{1}'", storeName, index);
                if (index >= 0)
                {
                    selectedStores.RemoveAt(index);        
                }
            }

            // For example, checking store A, which has no gateways, gives one selected name and
            // enables OK. Then checking B, which has gateways but too few external beacons, makes
            // the check fail for B, so OK is disabled and the beacon message is shown. When the
            // last store is unchecked, only the message text is cleared, and the OK button keeps
            // its last state.
            if (selectedStores.Count > 0)
            {
                // enable okay button.
                SetExportDialog(IsStoreExportAllowed());
            }
            else
            {
                // clear the message and disable ok button.
                ClearExportDialogInfoMessage();
            }
        }

        private void SetExportDialog(bool isOkToExport)
        {
            Logger.TraceInfo("SetExportDialog");
            // Also skips events that arrive after the finally block has nulled the property.
            if (ExportAllProvisiongFileForm == null)
            {
                return;
            }

            // Without a dispatcher, the update runs on the calling thread. Otherwise
            // Dispatcher.Invoke runs it through the view model's dispatcher before returning.
            if (ExportAllProvisiongFileForm.ViewModel.Dispatcher == null)
            {
                OnSetExportDialog(isOkToExport);
                return;
            }

            var dispatcherAction = new Action(() => OnSetExportDialog(isOkToExport));
            ExportAllProvisiongFileForm.ViewModel.Dispatcher.Invoke(dispatcherAction);
        }

        private void OnSetExportDialog(bool isOkToExport)
        {
            Logger.TraceInfo("OnSetExportDialog [IsOkToExport: {0}]", isOkToExport);
            // If allowed, the message is cleared and OK is enabled; if not, the external-beacon
            // message is shown and OK is disabled.
            var msg = isOkToExport ? string.Empty : Properties.Resources.StoreConfigRemoteAccessController_SetupRemoteAccessExtBeaconsNotDefined;
            ExportAllProvisiongFileForm.ViewModel.InfoMessageText = msg;
            ExportAllProvisiongFileForm.ViewModel.OkButtonEnabled = isOkToExport;
        }

        /// <summary>
        /// Remove the message from the Export Dialog
        /// </summary>
        private void ClearExportDialogInfoMessage()
        {
            Logger.TraceInfo("ClearExportDialogInfoMessage");
            if (ExportAllProvisiongFileForm == null)
            {
                return;
            }

            // Follows the same dispatcher rule as SetExportDialog.
            if (ExportAllProvisiongFileForm.ViewModel.Dispatcher == null)
            {
                OnClearExportDialogInfoMessage();   
                return;
            }

            var dispatcherAction = new Action(OnClearExportDialogInfoMessage);
            ExportAllProvisiongFileForm.ViewModel.Dispatcher.Invoke(dispatcherAction);
        }
        
        private void OnClearExportDialogInfoMessage()
        {
            // Leaves OkButtonEnabled unchanged.
            ExportAllProvisiongFileForm.ViewModel.InfoMessageText = string.Empty;
        }

        /// <summary>
        /// Associate/lookup remote access gateways/beacons for all the stores.
        /// </summary>
        /// <param name="storesList">Store list.</param>
        private void AssociateStoreAndGateways(List<StoreSiteSummary> storesList)
        {
            Logger.TraceInfo("AssociateStoreAndGateways called");
            // A null or empty list adds nothing to the association list.
            if (storesList.IsNullOrEmpty())
            {
                Logger.TraceInfo("No Stores found.");
                return;
            }

            foreach (var item in storesList)
            {
                // The display DTO carries the store's gateway key count. Each association wraps it
                // and is appended; the list is not cleared here, so it relies on the caller's
                // finally block.
                var storeDisplayDTO = new StoreDisplayDTO(item, item.GatewayKeys.Count);
                Logger.TraceInfo("Finding Gateways and beacons association for store '{0}'", storeDisplayDTO.Name);

                // create association object.
                var assoc = new StoreGatewaysAssociation(storeDisplayDTO);
                storeGatewaysAssociation.Add(assoc);
            }
        }

        /// <summary>
        /// Check whether the selected store is allowed to export provisioning file.
        /// Atleast 2 Beacons (Extrenal Beacons) are configured to allow exporting the file.
        /// </summary>
        /// <returns>true if allowed else false</returns>
        private bool IsStoreExportAllowed()
        {
            Logger.TraceInfo("IsStoreExportAllowed called");
            // Every selected name must pass. This is only called while at least one name is
            // selected; All would return true for an empty list.
            var storeExportAllowed = selectedStores.All(IsStoreExportAllowed);
            Logger.TraceInfo("Selected stores can export provisioning file? {0}", storeExportAllowed);
            return storeExportAllowed;
        }

        /// <summary>
        /// Check whether the selected store is allowed to export provisioning file.
        /// Atleast 2 Beacons (Extrenal Beacons) are configured to allow exporting the file.
        /// </summary>
        /// <param name="storeName">storeName</param>
        /// <returns>true if allowed else false</returns>
        private bool IsStoreExportAllowed(string storeName)
        {
            // Matches the first association whose store name is exactly equal (ordinal,
            // case-sensitive). With duplicate names, only the first is checked.
            var assocStore =
                storeGatewaysAssociation.FirstOrDefault(item => item.Store.Name.Equals(storeName));

            if (assocStore == null)
            {
                Logger.TraceInfo("'{0}' not found in the association list.", storeName);
                return false;
            }

            // A store with no gateways may export. This matches the single-store dialog, which
            // also enables OK when there are no gateway refs.
            if (assocStore.Gateways.Count == 0)
            {
                Logger.TraceInfo("'{0}' no gateways found in the association list.", storeName);
                return true;
            }

            // With gateways, the external beacon count must reach MinExternalBeaconsCount, the
            // same threshold the single-store dialog uses.
            if (assocStore.ExternalBeacons.Count < StoreGatewaysAssociation.MinExternalBeaconsCount)
            {
                Logger.TraceInfo("'{0}' has associated gateways but has '{1}' external beacons.", storeName, assocStore.ExternalBeacons.Count);
                return false;
            }

            return true;
        }
        #endregion
    }
}
