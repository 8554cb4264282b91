/*
 * Builds and holds the create-site wizard view model graph and preselects a store in it. The
 * constructor resolves the IIS, web receiver and utilities business layers and then builds the
 * graph. Afterwards, setting SiteSummary looks up a matching store and selects it on the store URL
 * page, and setting OperationMode forwards the mode to that same page. Both setters write into
 * CreateSiteVM, which exists from construction onward.
 */
using System.Collections.Generic;

using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite
{

    public class CreateSiteHelper
    {
        private OperationMode operationMode;
        private StoreSiteSummary siteSummary;
        private CreateSiteViewModel createSiteVM;


        public CreateSiteHelper()
        {
            IisBL = IoC.Resolve<IiisBL>();
            WebReceiversBL = IoC.Resolve<IWebReceiversBL>();
            UtilitiesBL = IoC.Resolve<IUtilitiesBL>();
            // CreateNewViewModel reads UtilitiesBL and IisBL, so the three resolutions above must
            // come first.
            CreateNewViewModel();
        }

        public StoreSiteSummary SiteSummary
        {
            get { return this.siteSummary; }
            set
            {
                // A null summary is ignored, keeping any previously set summary and selection.
                if ((value == null)) return;

                this.siteSummary = value;
                // A null store list becomes an empty one, so the loop is skipped and the selection
                // is left unchanged.
                List<SiteSummary> stores = WebReceiversBL.GetStores() ?? new List<SiteSummary>();
                foreach (SiteSummary store in stores)
                {
                    // The first store whose StoreUrl equals the summary's Url wins. If none
                    // matches, SelectedStore keeps its earlier value while the new summary is
                    // still stored.
                    if (store.StoreUrl.Equals(this.siteSummary.Url))
                    {
                        Logger.TraceInfo("Selected store is: {0}", store.StoreFriendlyName);
                        this.CreateSiteVM.StoreUrl.SelectedStore = store;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Accesor to the view model of the create wizard
        /// </summary>
        public CreateSiteViewModel CreateSiteVM
        {
            get 
            {
                return createSiteVM; 
            }
        }

        /// <summary>
        /// mode of how wizard flows at page loads
        /// </summary>
        public OperationMode OperationMode
        {
            get { return this.operationMode; }
            set { this.operationMode = value;
            // The mode is pushed into the store URL view model on every set, which works because
            // the constructor has already built that view model.
            this.CreateSiteVM.StoreUrl.OperationMode = this.operationMode;
            }
        }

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
        protected IUtilitiesBL UtilitiesBL { get; private set; }
        #endregion

        /// <summary>
        /// Initializes the viewmodel for create site wizard
        /// </summary>
        private void CreateNewViewModel()
        {
            Logger.TraceInfo("CreateNewViewModel called");
            //Initializes view models.
            CreateSiteViewModel createSiteViewModel = new CreateSiteViewModel
            {
                ServiceLocation = new SiteLocationViewModel(UtilitiesBL, IisBL)
            };
            // ServiceLocation is a single instance shared by the store URL view model and, below,
            // the creating view model, so both work on the same location state.
            createSiteViewModel.StoreUrl = new StoreUrlViewModel(createSiteViewModel.ServiceLocation);
            createSiteViewModel.Error = new ErrorViewModel();
            // Creating also receives the same StoreUrl and Error instances, and the summary on the
            // next line is built on this same creating view model.
            createSiteViewModel.Creating = new CreatingSiteViewModel(createSiteViewModel.ServiceLocation, createSiteViewModel.StoreUrl, createSiteViewModel.Error);
            createSiteViewModel.Summary = new ExtensionSiteSummaryViewModel(createSiteViewModel.Creating as CreatingSiteViewModel);
            createSiteVM = createSiteViewModel;
        }

    }
}
