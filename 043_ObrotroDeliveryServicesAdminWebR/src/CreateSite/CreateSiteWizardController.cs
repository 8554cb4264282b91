using System.Collections.Generic;

using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.Controls;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.ViewModels;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite
{
    /// <summary>
    /// Class for creating site.
    /// </summary>
    public class CreateSiteWizardController : PluggableWizardControllerBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateSiteWizardController"/> class.
        /// </summary>
        public CreateSiteWizardController()
        {
            // Full is the default mode and is passed to the store URL page when the view model
            // is built.
            this.Mode = OperationMode.Full;
        }

        #endregion

        #region Public Properties

        public OperationMode Mode { get; set; }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Specifies the business logic layer for IIS object.
        /// </summary>
        protected IiisBL IisBL { get; private set; }

        /// <summary>
        /// Specifies the business logic layer for Web Receiver object.
        /// </summary>
        protected IWebReceiversBL WebReceiversBL { get; private set; }
        /// <summary>
        /// Specifies the business logic layer for Utility object utility.
        /// </summary>
        protected IUtilitiesBL UtilitiesBL { get; set; }

        /// <summary>
        /// Returns null when the base ViewModel is not a CreateSiteViewModel.
        /// </summary>
        private CreateSiteViewModel CreateSiteViewModel
        {
            get
            {
                return this.ViewModel as CreateSiteViewModel;
            }
        }

        #endregion

        #region Public Methods

        #region PluggableWizardControllerBase Overrides

        /// <summary>
        /// Initializes the pluggable controller.
        /// </summary>
        protected override void InitializePluggableController()
        {
            // These layers must be resolved before GetViewModel runs, because it uses UtilitiesBL,
            // IisBL and WebReceiversBL.
            IisBL = IoC.Resolve<IiisBL>();
            WebReceiversBL = IoC.Resolve<IWebReceiversBL>();
            UtilitiesBL = IoC.Resolve<IUtilitiesBL>();
        }

        /// <summary>
        /// Initializes the pluggable wizard.
        /// </summary>
        protected override void InitializePluggableWizard()
        {
            var viewModel = GetViewModel();
            this.ViewModel = viewModel;
        }

        /// <summary>
        /// Gets the pluggable content pages.
        /// </summary>
        /// <returns>
        /// A instance of <see cref="IList"/> type.
        /// </returns>
        protected override IList<WizardPageBase> GetPluggableContentPages()
        {
            Logger.TraceInfo("GetPluggableContentPages called");
            // The wizard adds a single page of its own, the store selection page, bound to the
            // StoreUrl view model.
            return new List<WizardPageBase>
            {
                new WizardPageStoreService(CreateSiteViewModel.StoreUrl)
            };
        }

        /// <summary>
        /// Gets the pluggable creating viewmodel.
        /// </summary>
        /// <returns>
        /// A instance of <see cref="CreatingViewModel"/> type.
        /// </returns>
        protected override CreatingViewModel GetPluggableCreatingViewModel()
        {
            Logger.TraceInfo("GetPluggableCreatingViewModel called");
            return this.ViewModel.Creating;
        }

        /// <summary>
        /// Gets the pluggable summary viewmodel.
        /// </summary>
        /// <returns>
        /// A instance of <see cref="SummaryViewModelBase"/> type.
        /// </returns>
        protected override SummaryViewModelBase GetPluggableSummaryViewModel()
        {
            Logger.TraceInfo("GetPluggableSummaryViewModel called");
            return this.ViewModel.Summary;
        }

        /// <summary>
        /// Gets the error viewmodel.
        /// </summary>
        /// <returns>
        /// A instance of <see cref="ErrorViewModel"/> type.
        /// </returns>
        protected override ErrorViewModel GetErrorViewModel()
        {
            Logger.TraceInfo("GetPluggableSummaryViewModel called");
            return ViewModel.Error;
        }

        #endregion
        ///<summary>
        /// Function to build Site Location View Model.
        ///</summary>
        ///<param Name="None">
        ///</param>
        ///<returns>
        /// An instance of <see cref="SiteLocationViewModel"/>.
        ///</returns>
        private SiteLocationViewModel BuildSiteLocationViewModel()
        {
            var serviceLocationViewModel = new SiteLocationViewModel(UtilitiesBL, IisBL);
            return serviceLocationViewModel;
        }

        ///<summary>
        /// Function to build Creating Site View Model.
        ///</summary>
        ///<param Name="serviceLocationViewModel">
        ///</param>
        ///<param Name="storeUrlViewModel">
        ///</param>
        ///<param Name="errorViewModel">
        ///</param>
        ///<returns>
        /// An instance of <see cref="CreatingSiteViewModel"/>.
        ///</returns>
        private CreatingSiteViewModel BuildCreatingSiteViewModel(ServiceLocationViewModel serviceLocationViewModel, StoreUrlViewModel storeUrlViewModel, ErrorViewModel errorViewModel)
        {
            var creatingSiteViewModel = new CreatingSiteViewModel(serviceLocationViewModel, storeUrlViewModel, errorViewModel);
            return creatingSiteViewModel;
        }

        ///<summary>
        /// Function to get Create Site View Model.
        ///</summary>
        ///<param Name="None">
        ///</param>
        ///<returns>
        /// An instance of <see cref="CreateSiteViewModel"/>.
        ///</returns>
        private CreateSiteViewModel GetViewModel()
        {
            Logger.TraceInfo("GetViewModel called");
            var viewModel = IoC.Resolve<CreateSiteViewModel>();
            
            //Initializes view models.
            viewModel.ServiceLocation = BuildSiteLocationViewModel();            
            // A null store list becomes an empty list, so the remote entry below can still be
            // added.
            var stores = WebReceiversBL.GetStores() ?? new List<SiteSummary>();
            // A remote-store choice is always appended as the last option, even when no local
            // stores exist.
            stores.Add(this.GetRemoteStoreSummaryItem());
            // The store page gets the full list, the shared location view model and the current
            // Mode.
            viewModel.StoreUrl = new StoreUrlViewModel(stores, viewModel.ServiceLocation, this.Mode);
            viewModel.Error = new ErrorViewModel();
            // Creating must be built after ServiceLocation, StoreUrl and Error exist, since it
            // takes all three.
            viewModel.Creating = BuildCreatingSiteViewModel(viewModel.ServiceLocation, viewModel.StoreUrl, viewModel.Error);
            viewModel.Summary = new SiteSummaryViewModel(viewModel.Creating as CreatingSiteViewModel);
            return viewModel;
        }

        #endregion
        /// <summary>
        /// Gets the store summary.
        /// </summary>
        /// <param name="None"></param>
        /// <returns>
        /// A instance of <see cref="SiteSummary"/> type.
        /// </returns>
        private SiteSummary GetRemoteStoreSummaryItem()
        {
            // An empty StoreUrl together with IsRemoteStore marks this entry as the remote option
            // rather than a real store.
            return new SiteSummary
            {
                StoreFriendlyName = Resources.CreateSiteWizard_StoreUrl_Select_Remote_Store,
                StoreUrl = string.Empty,
                IsRemoteStore = true
            };
        }
    }
}
