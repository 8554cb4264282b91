namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.ViewModels
{
    using System;

    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    using Microsoft.Practices.Unity;

    /// <summary>
    /// The Extension Creating Site view model.
    /// </summary>
    public class ExtensionCreatingSiteViewModel : CreatingViewModel
    {
        /// <summary>
        /// The create site helper object.
        /// </summary>
        private readonly CreateSiteHelper createSiteHelper;

        /// <summary>
        /// Contains the information about created site. 
        /// </summary>
        private readonly CreateSiteViewModel createSiteViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensionCreatingSiteViewModel"/> class.
        /// </summary>
        public ExtensionCreatingSiteViewModel()
        {
            // The helper owns the inner create-site wizard; this page forwards its completion and
            // errors to the outer wizard.
            createSiteHelper = new CreateSiteHelper();
            createSiteViewModel = createSiteHelper.CreateSiteVM;

            // Handlers are attached once here and never detached, so they live as long as the
            // helper's view model.
            createSiteViewModel.Creating.Completed += OnComplete;
            createSiteViewModel.Creating.Errored += OnError;
        }

        /// <summary>
        /// Gets the create site view model object.
        /// </summary>
        public CreateSiteViewModel CreateSiteViewModel
        {
            get
            {
                return createSiteViewModel;
            }
        }

        /// <summary>
        /// Gets or sets the view model for the wizard
        /// </summary>
        public WizardViewModelBase WizardViewModel { get; set; }

        /// <summary>
        /// Gets or sets the pluggable scope node.
        /// </summary>
        /// <value>The pluggable scope node.</value>
        public IPluggableScopeNode PluggableScopeNode { get; set; }
        
        /// <summary>
        /// This method is called once the create site page is shown in wizard.
        /// </summary>
        public override void OnShow()
        {
            // WizardViewModel and PluggableScopeNode must be set before the page is shown, or this
            // method throws.
            var creatingViewModel = WizardViewModel.Creating;

            StoreSiteSummary siteSummary = null;

            var creatingStoreViewModel = creatingViewModel as CreatingStoreViewModel;

            // Only when the outer wizard is creating a new store is its summary passed on;
            // otherwise the helper gets a null summary.
            if (creatingStoreViewModel != null)
            {
                Logger.TraceInfo("Creating Receiver for Web for new store with view model: {0}", creatingStoreViewModel);

                siteSummary = creatingStoreViewModel.StoreSiteSummary;
            }

            createSiteHelper.OperationMode = PluggableScopeNode.AdminConsoleMode;
            createSiteHelper.SiteSummary = siteSummary;

            // The inner page reports back through OnComplete or OnError, which re-raise on this
            // page.
            CreateSiteViewModel.Creating.OnShow();
        }

        /// <summary>
        /// This method is called when roll back is required.
        /// </summary>
        public override void RollBack()
        {
            CreateSiteViewModel.Creating.RollBack();
        }

        private void OnComplete(object sender, EventArgs args)
        {
            RaiseCompleted();
        }

        private void OnError(object sender, WizardErrorEventArgs args)
        {
            RaiseError(args);
        }
    }
}
