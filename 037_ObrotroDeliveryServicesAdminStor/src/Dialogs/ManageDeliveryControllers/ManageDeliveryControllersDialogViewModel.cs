/*
 * Edits the delivery controllers of a store's default farm set inside an OK/Cancel dialog.
 * SetStore fills a DeliveryControllersViewModel with one FarmViewModel per farm, and the user
 * edits that list. ValidateInternal requires the list to be non-empty. SaveChangesInternal
 * replaces the farm set's farms with the edited ones and sends the set to IStoresBL. IsReadOnly is
 * stored on the inner list model and switches the dialog's title, description and learn-more link.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageDeliveryControllers
{
    using Microsoft.Practices.Composite.Presentation.Commands;
    using Model;
    using PowerShell.Interfaces;
    using Presentation.Dialogs.CustomMessageBox;
    using Properties;
    using System;
    using System.Diagnostics;
    using Utils;
    using Utils.Logging;
    using Wing.Common.Dialogs;
    using Wing.Model;

    public class ManageDeliveryControllersDialogViewModel : StoreViewModelBase
    {
        public ManageDeliveryControllersDialogViewModel(IMessageBoxProvider messageBoxProvider) : this(IoC.Resolve<IStoresBL>(), messageBoxProvider)
        {
        }

        public ManageDeliveryControllersDialogViewModel(IStoresBL storesBL, IMessageBoxProvider messageBoxProvider) : base(storesBL, messageBoxProvider)
        {
            this.ConfigureDialog();
            this.DeliveryControllersViewModel = new DeliveryControllersViewModel();
        }

        /// <summary>
        /// Called from the constructor before DeliveryControllersViewModel is assigned, when
        /// IsReadOnly yields true. It is called again whenever IsReadOnly is set.
        /// </summary>
        private void ConfigureDialog()
        {
            if (this.IsReadOnly)
            {
                this.Title = Resources.ManageDeliveryControllersDialog_ReadOnlyTitle;
                this.Description = Resources.ManageDeliveryControllersDialog_ReadOnlyDescription;
                // In read-only mode the description link opens a help URL taken from resources.
                // The editable mode has no link command.
                this.DescriptionUrlCommand = new DelegateCommand<object>(_ => this.NavigateToLearnMoreLink());
            }
            else
            {
                this.Title = Resources.ManageDeliveryControllersDialog_Title;
                this.Description = Resources.ManageDeliveryControllersDialog_Description;
                this.DescriptionUrlCommand = null;
            }
        }

        public bool IsReadOnly
        {
            // A missing inner model counts as read-only.
            get { return this.DeliveryControllersViewModel == null || this.DeliveryControllersViewModel.IsReadOnly; }
            set
            {
                // With no inner model the value is not stored, but the dialog texts are still
                // reconfigured.
                if (this.DeliveryControllersViewModel != null)
                {
                    this.DeliveryControllersViewModel.IsReadOnly = value;
                }
                this.ConfigureDialog();
            }
        }

        private void NavigateToLearnMoreLink()
        {
            Process.Start(GetLearnMoreUrl());
        }

        private static string GetLearnMoreUrl()
        {
            return Resources.ManageDeliveryControllersDialog_LearnMore_HelpUrl;
        }

        public DeliveryControllersViewModel DeliveryControllersViewModel { get; private set; }

        public override void SetStore(StoreSiteSummary store)
        {
            Logger.TraceInfo("ManageDeliveryControllersDialogViewModel.SetStore: {0}", store.IISSiteDetails.FriendlyName);
            base.SetStore(store);

            Farmset deliveryServices = store.GetDefaultFarmSet();

            // Farms are appended to the existing list, and each Add raises the list model's change
            // notification.
            foreach (FarmSettings farm in deliveryServices.Farms)
            {
                this.DeliveryControllersViewModel.DeliveryControllers.Add(new FarmViewModel(farm));
            }
            Logger.TraceInfo("ManageDeliveryControllersDialogViewModel.SetStore: {0} delivery controllers", this.DeliveryControllersViewModel.DeliveryControllers.Count);
        }

        protected override void SaveChangesInternal()
        {
            Farmset deliveryServices = this.StoreSummary.GetDefaultFarmSet();
            // The farms are cleared and refilled in the dialog's list order. Removed controllers
            // drop out, and the order shown becomes the saved order.
            deliveryServices.Farms.Clear();

            foreach (FarmViewModel deliveryController in this.DeliveryControllersViewModel.DeliveryControllers)
            {
                deliveryServices.Farms.Add(deliveryController.Farm);
            }

            this.StoresBL.UpdateFarmSet(this.StoreSummary.IISSiteDetails, deliveryServices);
        }

        protected override void ValidateInternal()
        {
            // With zero controllers the dialog is invalid and shows a resource message. With one
            // or more it is valid.
            if (this.DeliveryControllersViewModel.DeliveryControllers.Count == 0)
            {
                this.IsValid = false;
                this.InvalidReason = Resources.ManageDeliveryControllersDialogViewModel_YouMustSpecifyAtLeastOneDeliveryController;

            }
            else
            {
                this.IsValid = true;
            }
        }
    }
}
