/*
 * Serves as the console view for one store. It tracks the current store in Context, builds that
 * store's action pane, and runs the dialog or confirmation for each action. The current store
 * arrives through StoreChangedNotificationEvent. InitializeView subscribes to this event, and
 * InitializeViewData publishes the selected store from StoresViewModel on it, so Context is set
 * through the event and not directly. Each action handler reads the store through StoreSummary,
 * makes its change through business-layer services resolved from IoC, and then calls
 * StoresController.RefreshStoreList so the list and its events reflect the result.
 */
namespace Obrotro.DeliveryServices.Admin.Stores
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Windows;
    using System.Windows.Forms;

    using global::Obrotro.DeliveryServices.Admin.Common.Dialogs;
    using global::Obrotro.DeliveryServices.Admin.Presentation;
    using global::Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using global::Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using global::Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using global::Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageDeliveryControllers;
    using global::Obrotro.DeliveryServices.Admin.Stores.Dialogs.GenericApplications;
    using global::Obrotro.DeliveryServices.Admin.Stores.Events;
    using global::Obrotro.DeliveryServices.Admin.Stores.Model;
    using global::Obrotro.DeliveryServices.Admin.Stores.Model.Events;
    using global::Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
    using global::Obrotro.DeliveryServices.Admin.Utils;
    using global::Obrotro.DeliveryServices.Admin.Utils.Certificates;
    using global::Obrotro.DeliveryServices.Admin.Utils.Logging;
    using global::Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using global::Obrotro.Console.CommonControls.Properties;

    using global::Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using global::Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;

    using Microsoft.ManagementConsole;
    using Microsoft.Practices.Composite.Presentation.Events;

    public class StoresFormView : PluggableScopeNodeViewBase
    {
        /// <summary>
        /// Identifiers passed to ScopeNodeActionHelper for the entries that GetViewActions places
        /// in the action pane.
        /// </summary>
        public const string ChangeCertificateId = "ChangeCertificate";
        public const string ManageDeliveryControllersId = "ManageDeliveryControllers";
        public const string FendaViaId = "FendaVia";
        public const string StoresNodeSeparatorId = "StoresNodeSeparator";
        public const string RepairServiceId = "RepairService";
        public const string RemoveServiceId = "RemoveService";
        
        protected override void InitializeView()
        {
            // This subscription turns a published store summary into the view's Context. Without
            // it, the publish in InitializeViewData would not change this view.
            this.EventAggregator.GetEvent<StoreChangedNotificationEvent>().Subscribe(this.OnStoreChanged);            
        }

        protected override void InitializeViewData()
        {
            var storesViewModel = IoC.Resolve<StoresViewModel>();    

            var store = storesViewModel.SelectedStore;

            // With no selected store nothing is published, and Context keeps its previous value.
            if (store != null)
            {
                Logger.TraceInfo(@"Initializing Stores View Data");
                // Publishing SiteSummary, instead of assigning Context, lets every subscriber
                // receive the same store, including this view's OnStoreChanged.
                this.EventAggregator.GetEvent<StoreChangedNotificationEvent>().Publish(store.SiteSummary);
            }
        }

        internal SiteSummaryBase AuthSummary
        {
            // Expects the owning scope node to be a StoresNode; any other node type makes this
            // cast throw InvalidCastException.
            get { return ((StoresNode) ScopeNode).AuthContext; }
        }
        protected override IList<ActionsPaneItemWrapper> GetViewActions()
        {
            // A null Context means no store has been delivered yet, so the method returns null
            // rather than an empty action list.
            if (this.Context == null)
            {
                Logger.TraceInfo("Store changed to null");
                return null;
            }
            // Requires IISSiteDetails to be set on the current store, because its FriendlyName
            // labels both this trace and the action pane heading.
            Logger.TraceInfo("Store changed to " + this.StoreSummary.IISSiteDetails.FriendlyName);
            this.SetContextActionsDisplayName(this.StoreSummary.IISSiteDetails.FriendlyName);
            var Actions = new List<ActionsPaneItemWrapper>();
            // The order of this list is the order of the pane: manage controllers, the online
            // applications action, a separator, security keys, then remove. Each entry pairs an id
            // constant, a resource name and a description with the handler that runs when it is
            // chosen.
            Actions.AddRange(new List<ActionsPaneItemWrapper>
                                 {
                                     ScopeNodeActionHelper.CreateAction(
                                         ManageDeliveryControllersId, 
                                         Properties.Resources.DazzleStoresFormView_ConfigureSiteActions_ManageDeliveryControllers,
                                         Properties.Resources.DazzleStoresFormView_ConfigureSiteActions_ManageDeliveryControllers_Description,
                                         this.ManageDeliveryControllers),

                                     ScopeNodeActionHelper.CreateAction(
                                         FendaViaId,
                                         Properties.Resources.StoresFormView_IntegrateWithObrotroOnline_ActionName, Properties.Resources.DazzleStoresFormView_ConfigureSiteActions_Adds_Obrotro_Online_applications, this.GenericApplications),

                                     ScopeNodeActionHelper.CreateActionSeparator(StoresNodeSeparatorId),

                                     ScopeNodeActionHelper.CreateAction(
                                         ChangeCertificateId,
                                         Properties.Resources.StoresFormView_GenerateSecKeysActionName, Properties.Resources.DazzleStoresFormView_ConfigureSiteActions_Generate_Security_Keys_Description, this.GenerateSecurityKeys),

                                     ScopeNodeActionHelper.CreateAction(
                                         RemoveServiceId,
                                         Properties.Resources.StoresFormView_RemoveStore_ActionName, Properties.Resources.DazzleStoresFormView_ConfigureSiteActions_Deletes_services, this.RemoveService),
                                 });

            return Actions;
        }

        protected override void SetExtensionOverviewItems(IList<KeyValueListItem> summaryItems)
        {
            // A null or empty list makes no call to StoreOverviewViewModel, so its extension items
            // are left as they were.
            if (summaryItems != null && summaryItems.Count > 0)
            {
                StoreOverviewViewModel storeOverviewViewModel = IoC.Resolve<StoreOverviewViewModel>();
                storeOverviewViewModel.SetExtensionSummaryItems(summaryItems);
            }
        }


        #region protected properties

        protected StoreSiteSummary StoreSummary
        {
            get
            {
                // A direct cast: a Context of any other type throws, and a null Context yields
                // null.
                return (StoreSiteSummary) this.Context;
            }
        }

        #endregion protected properties

        #region MMC/UI event handling
       
        private void OnStoreChanged(StoreSiteSummary storeSiteSummary)
        {
            // GetViewActions and StoreSummary read this value afterwards, so this assignment is
            // what switches the view to another store.
            this.Context = storeSiteSummary;
        }

        private void GenerateSecurityKeys(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedStore();
            ICertificateBL certificateBL = IoC.Resolve<ICertificateBL>();            
            // Uses the token certificate service registered in the container under the name
            // "Stores".
            ITokenCertificateBL tokenCertificateBL = IoC.Resolve<ITokenCertificateBL>("Stores");

            // The dialog host stays open until the end of the using block, so the certificate work
            // and the refresh below all run before it is disposed.
            using (var msgBox = new MMCDialogHost<GenerateSecurityKeysControl, GenerateSecurityKeysViewModel>())
            {
                msgBox.ViewModel.WindowTitle = Properties.Resources.DazzleStoresFormView_ConfigureSiteActions_Generate_Security_Keys;
                msgBox.ViewModel.SetSummary(this.StoreSummary);
                // Any result other than OK leaves the method before a certificate is created, so a
                // cancelled dialog changes nothing.
                if (this.SnapIn.Console.ShowDialog(msgBox) != System.Windows.Forms.DialogResult.OK) return;

                // Step 1: Create "Service" Certificate
                ICertificate serviceCertificate = certificateBL.CreateCertificate(string.Format("{0} Service [{1}]", "Stores", DateTime.UtcNow.ToShortDateString()));

                // Step 2: Update the Store service token certificate
                tokenCertificateBL.UpdateServiceTokenCertificate(this.StoreSummary.IISSiteDetails, serviceCertificate);

                // Step 3: Notify that the service certificate has changed
                this.EventAggregator.GetEvent<ServiceCertificateChangedEvent>().Publish(new ServiceCertificateChangedEventArgs("Stores", CertificateUsage.RelyingPartyServiceCertificate, this.StoreSummary.ServiceTokenCertificateId, serviceCertificate));

                // Step 4: Refresh store data

                StoresController.RefreshStoreList();
            }
        }
        
        private void ManageDeliveryControllers(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedStore();
            using (var msgBox = new MMCDialogHost<ManageDeliveryControllersDialog, ManageDeliveryControllersDialogViewModel>())
            {
                msgBox.ViewModel.SetStore(this.StoreSummary);
                IStoresBL storesBL = IoC.Resolve<IStoresBL>(); 
                // A store that has user mappings opens the dialog read-only: the title changes,
                // Cancel is relabelled Close, and the OK button is hidden, leaving Close as the
                // only visible button.
                msgBox.ViewModel.IsReadOnly = storesBL.GetHasUserMappings(this.StoreSummary.IISSiteDetails);
                if (msgBox.ViewModel.IsReadOnly)
                {
                    msgBox.ViewModel.WindowTitle = Properties.Resources.ManageDeliveryControllersDialog_ReadOnlyTitle;
                    msgBox.ViewModel.CancelText = global::Obrotro.Console.CommonControls.Properties.Resources.Button_Close;
                    msgBox.ViewModel.OkButtonVisibility = Visibility.Collapsed;
                }
                else
                {
                    msgBox.ViewModel.WindowTitle = Properties.Resources.ManageDeliveryControllersDialog_Title;
                }

                // Only an OK result refreshes the list; closing or cancelling leaves the loaded
                // store data as it was.
                if (this.SnapIn.Console.ShowDialog(msgBox) == System.Windows.Forms.DialogResult.OK)
                {
                    StoresController.RefreshStoreList();
                }
            }                       
        }

        private void GenericApplications(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedStore();
            using (var msgBox = new MMCDialogHost<EditGenericApplicationsControl, EditGenericApplicationsViewModel>())
            {
                msgBox.ViewModel.WindowTitle = Properties.Resources.DazzleStoresFormView_ConfigureSiteActions_FendaVia;
                msgBox.ViewModel.SetStore(this.StoreSummary);
                // As with the controllers dialog, the refresh runs only when the dialog returns
                // OK.
                if (this.SnapIn.Console.ShowDialog(msgBox) == System.Windows.Forms.DialogResult.OK)
                {
                    StoresController.RefreshStoreList();
                }
            }
        }

        private void RemoveService(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedStore();
            IStoresBL storesBL = IoC.Resolve<IStoresBL>();

            // The store's friendly name goes into the warning title so the user sees which store
            // will be removed.
            string warningTitle = string.Format(Properties.Resources.RemoveServiceViewModel_Warning_Title, this.StoreSummary.IISSiteDetails.FriendlyName);

            CustomMessageBoxResult confirmRemoveResult = this.MessageBoxProvider.Show(warningTitle, Properties.Resources.RemoveServiceViewModel_Warning_Message, Properties.Resources.DazzleStoresFormView_ConfigureSiteActions_Remove_Service, CustomMessageBoxButton.OkCancel, Properties.Resources.RemoveStoreService_OkText, CustomMessageBoxIcon.Warning, this.SnapIn);
            // Any answer other than Ok leaves the service untouched.
            if (confirmRemoveResult == CustomMessageBoxResult.Ok)
            {
                // The service is removed first, then StoreRemovedEvent carries the removed
                // summary, then the refresh reloads the list. If RemoveService throws, neither the
                // event nor the refresh runs.
                storesBL.RemoveService(this.StoreSummary.IISSiteDetails);
    
                this.EventAggregator.GetEvent<StoreRemovedEvent>().Publish(this.StoreSummary);
                StoresController.RefreshStoreList();   
            }
        }

        #endregion MMC/UI event handling

        #region helper methods

        private void EnsureThereIsASelectedStore()
        {
            //Do nothing
        }

        #endregion helper methods
    }
}
