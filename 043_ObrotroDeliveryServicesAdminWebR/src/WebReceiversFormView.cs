using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using CustomMessageBox = Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.AppShortcuts;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.ChangeStore;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.ConfigureHTML5;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model.Events;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode
{
    /// <summary>
    /// This this the ResultsPanes view for WebReceiversNode
    /// </summary>
    /// <seealso cref="Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions.PluggableScopeNodeViewBase" />
    internal class WebReceiversFormView : PluggableScopeNodeViewBase
    {
        /// <summary>
        /// The web receiver summary object
        /// </summary>
        private SiteSummary siteSummary;

        #region PluggableScopeNodeViewBase Overrides

        /// <summary>
        /// Method to Initialize the view.
        /// </summary>
        protected override void InitializeView()
        {
            //Subscribe to the SiteChanged Event published when there is a change in the Selection in the 
            //nodes pane
            EventAggregator.GetEvent<SiteChangedEvent>().Subscribe(OnSiteChanged);
        }

        /// <summary>
        /// Method to prepare the view with WebReceiver sites 
        /// details.
        /// </summary>
        protected override void InitializeViewData()
        {
            // The view model is resolved from the container rather than held, so the view reads
            // whichever site is selected at the moment it is initialized.
            WebReceiversViewModel webReceiversVM = IoC.Resolve<WebReceiversViewModel>();
            IWebReceiverViewModel selectedSite = webReceiversVM.SelectedSite;
            // With no selected site nothing is published, so siteSummary and Context stay unset
            // until a SiteChangedEvent arrives.
            if (selectedSite != null)
            {
                Logger.TraceInfo("Initializing WebReceiver View Data");
                // Publishing the selection routes it through OnSiteChanged, the same path used
                // when the selection changes in the nodes pane, so siteSummary and Context are set
                // in one place.
                EventAggregator.GetEvent<SiteChangedEvent>().Publish(selectedSite.SiteSummary);
            }
        }

        /// <summary>
        /// Gets the view actions.
        /// </summary>
        /// <returns></returns>
        protected override IList<ActionsPaneItemWrapper> GetViewActions()
        {
            // Context is only set by OnSiteChanged; while it is null no site has been chosen and
            // siteSummary would be null below, so no actions are offered.
            if(Context == null)
            {
                return null;
            }
            //Update the Actions DisplayName with site name
            SetContextActionsDisplayName(siteSummary.IISSiteDetails.FriendlyName);

            // The separator comes first so these site actions are grouped apart from the default
            // actions shown above them.
            List<ActionsPaneItemWrapper> actions = new List<ActionsPaneItemWrapper>
            {
                //Add Separator to Set Default Actions and View Actions in different group.
                ScopeNodeActionHelper.CreateActionSeparator(@"Separator"),
                ScopeNodeActionHelper.CreateAction("ManageAppShortcut",
                    Properties.Resources.WebReceiversFormView_ConfigureSiteActions_ManageAppShortcuts,
                    Properties.Resources.WebReceiversFormView_ConfigureSiteActions_ManagesAppShortcuts, ManageAppShortcut),

                ScopeNodeActionHelper.CreateAction("ChangeStore",
                    Properties.Resources.WebReceiversFormView_ConfigureSiteActions_Change_Store,
                    Properties.Resources.WebReceiversFormView_ConfigureSiteActions_Changes_stores, ChangeStore),

                ScopeNodeActionHelper.CreateAction("ConfigureHTML5",
                    Properties.Resources.WebReceiversFormView_ConfigureSiteActions_ConfigureHTML5_ActionText,
                    Properties.Resources.WebReceiversFormView_ConfigureSiteActions_ConfigureHTML5_ActionDescription,
                    ConfigureHTML5),

                ScopeNodeActionHelper.CreateAction("RemoveSite",
                    Properties.Resources.WebReceiversFormView_ConfigureSiteActions_Remove_Site,
                    Properties.Resources.WebReceiversFormView_ConfigureSiteActions_Deletes_sites, RemoveWebSite)
            };

            return actions;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Method to handle the WebReceiver Site Changed Event
        /// </summary>
        /// <param name="selectedSiteSummary">This argument contains the WebReceiver site summary of the 
        ///                                          site selected in the nodes pane.
        /// </param>
        private void OnSiteChanged(SiteSummary selectedSiteSummary)
        {
           //Update view with the selected site.
            siteSummary = selectedSiteSummary;
            // Setting Context is what lets GetViewActions build the action list; it must follow
            // the siteSummary assignment because the actions read siteSummary.
            this.Context = selectedSiteSummary;
        }

        /// <summary>
        /// Method to map the selected WebReceiverSite to wizard and execute the wizard to change store.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Microsoft.ManagementConsole.SyncActionEventArgs" /> instance containing the event data.</param>
        private void ChangeStore(object sender, SyncActionEventArgs e)
        {
            // Every action handler reads siteSummary, which is only valid once a site has been
            // selected.
            EnsureThereIsASelectedSite();
            ChangeStoreViewModel viewModel;
            // The dialog host is disposed when the block ends, so the view model is configured and
            // the dialog shown inside it.
            using (var changeStoreHost = new MMCDialogHost<ChangeStoreControl, ChangeStoreViewModel>())
            {
                viewModel = changeStoreHost.ViewModel;
                // The site must be handed to the view model before the dialog is shown, since the
                // dialog works on that site.
                viewModel.SetWebReceiver(siteSummary);

                // The site list is refreshed only when the user confirms with OK; a cancelled
                // dialog leaves the list as it was.
                if (SnapIn.Console.ShowDialog(changeStoreHost) == DialogResult.OK)
                {
                    WebReceiversController.RefreshSiteList();
                }
            }

        }

        /// <summary>
        /// Method to map the Selected WebReceiverSite to wizard and execute the wizard to Manage AppShortcut.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Microsoft.ManagementConsole.SyncActionEventArgs" /> instance containing the event data.</param>
        private void ManageAppShortcut(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedSite();
            ManageAppShortcutsViewModel viewModel;

            using (var manageAppShortcutsDialog = new MMCDialogHost<ManageAppShortcutsDialog, ManageAppShortcutsViewModel>())
            {
                viewModel = manageAppShortcutsDialog.ViewModel;
                // The site is passed in before showing so the dialog opens on the selected site's
                // shortcuts.
                viewModel.SetWebReceiver(siteSummary);

                if (SnapIn.Console.ShowDialog(manageAppShortcutsDialog) == DialogResult.OK)
                {
                    // Only a confirmed dialog triggers a refresh, so the list reflects the saved
                    // shortcuts.
                    WebReceiversController.RefreshSiteList();
                }
            }
        }

        /// <summary>
        /// Method to execute the wizard when the user chooses to configure
        /// Html5 options.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Microsoft.ManagementConsole.SyncActionEventArgs" /> instance containing the event data.</param>
        private void ConfigureHTML5(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedSite();
            ConfigureHTML5ViewModel viewModel;
            using (var configureHTML5Host = new MMCDialogHost<ConfigureHTML5Dialog, ConfigureHTML5ViewModel>())
            {
                viewModel = configureHTML5Host.ViewModel;
                viewModel.SetWebReceiver(siteSummary);
                // The title is set here rather than left to the view model, and must be set before
                // the dialog is shown.
                viewModel.WindowTitle = Properties.Resources.ConfigureHTML5_DialogTitle;
                if (SnapIn.Console.ShowDialog(configureHTML5Host) == DialogResult.OK)
                {
                    // Refresh only after OK, so the list picks up the saved HTML5 settings.
                    WebReceiversController.RefreshSiteList();
                }
            }

        }

        /// <summary>
        /// Method to remove Web site.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Microsoft.ManagementConsole.SyncActionEventArgs" /> instance containing the event data.</param>
        private void RemoveWebSite(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedSite();
            // The site's friendly name fills the placeholder in the confirmation text.
            string msgText = string.Format(
                Properties.Resources.RemoveWebSiteViewModel_ReceiverNameText_Are_you_sure_you_want_to_remove_the_site,
                siteSummary.IISSiteDetails.FriendlyName);

            CustomMessageBox.CustomMessageBoxResult result = MessageBoxProvider.Show(msgText,
                                        Properties.Resources.RemoveWebSiteViewModel_TitleText,
                                        CustomMessageBox.CustomMessageBoxButton.OKCancelButton,
                                        Properties.Resources.RemoveWebSiteViewModel_OkButtonText,
                                        CustomMessageBox.CustomMessageBoxIcon.Warning,
                                        SnapIn);

            // Any result other than OK, including closing the box, leaves the site in place.
            if (result == CustomMessageBox.CustomMessageBoxResult.OK)
            {
                var webReceiversBL = IoC.Resolve<IWebReceiversBL>();
                Logger.TraceInfo("WebReceiversFormView.RemoveWebSite: Removing {0}",
                    siteSummary.IISSiteDetails.FriendlyName);
                // The site is removed before the refresh so the refreshed list no longer contains
                // it.
                webReceiversBL.RemoveSite(siteSummary.IISSiteDetails);
                WebReceiversController.RefreshSiteList();
            }
        }
        #endregion

        /// <summary>
        /// Called at the start of each action handler before siteSummary is read.
        /// </summary>
        private void EnsureThereIsASelectedSite()
        {
        }
    }
}
