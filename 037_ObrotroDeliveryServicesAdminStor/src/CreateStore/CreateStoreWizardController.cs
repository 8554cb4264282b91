/*
 * Builds the create-store wizard for the stores scope node, wiring one shared CreateStoreViewModel
 * whose sub-models back every page. The order is fixed: InitializePluggableController resolves the
 * business-layer services, then InitializePluggableWizard reads the node's authentication context
 * and assembles the view model, and only then can the page getters run, because they read that
 * view model. GetViewModel builds the sub-models first and hands the same instances to the
 * creating step, so whatever the name and delivery controller pages record is what the creation
 * thread later reads.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore
{
    public class CreateStoreWizardController : PluggableWizardControllerBase
    {
        #region Properties

        /// <summary>
        /// Typed view of the base ViewModel; it is null until InitializePluggableWizard has
        /// assigned a CreateStoreViewModel, so the content page getter depends on that step having
        /// run.
        /// </summary>
        private CreateStoreViewModel CreateStoreViewModel
        {
            get { return base.ViewModel as CreateStoreViewModel; }
        }

        private SiteSummaryBase AuthenticationSiteSummary { get; set; }
        private IiisBL IisBL { get; set; }
        private IStoresBL StoresBL { get; set; }
        private IUtilitiesBL UtilitiesBL { get; set; }

        /// <summary>
        /// When set, an extra placeholder page is put in front of the normal pages; this property
        /// does not change anything else in the wizard.
        /// </summary>
        internal bool ShowWizardOnConsoleModeChange { get; set; }

        #endregion Properties

        #region Overrides

        /// <summary>
        /// Must run before InitializePluggableWizard, because BuildServiceLocationViewModel passes
        /// UtilitiesBL and IisBL into the new view model and the creating step receives StoresBL.
        /// </summary>
        protected override void InitializePluggableController()
        {
            IisBL = IoC.Resolve<IiisBL>();
            UtilitiesBL = IoC.Resolve<IUtilitiesBL>();
            StoresBL = IoC.Resolve<IStoresBL>();
        }

        protected override void InitializePluggableWizard()
        {
            Logger.TraceInfo("CreateStoreWizardController.InitializePluggableWizard");
            // The cast assumes the wizard was opened from a StoresNode; any other scope node type
            // throws InvalidCastException here. The AuthContext read here supplies the certificate
            // details that the creating step later attaches to the new store.
            AuthenticationSiteSummary = ((StoresNode)ScopeNode).AuthContext;
            ViewModel = GetViewModel();
        }

        protected override IList<WizardPageBase> GetPluggableContentPages()
        {
            IList<WizardPageBase> contentPages = new List<WizardPageBase>
            {
                new WizardPageStoreName(CreateStoreViewModel.ServiceLocation),
                new WizardPageDeliveryControllers(new WizardPageDeliveryControllersViewModel(CreateStoreViewModel.DeliveryControllers))
            };

            // The dummy page goes in at index 0 and is marked completed, so it heads the page list
            // without asking the user for anything.
            if(ShowWizardOnConsoleModeChange)
            {
                contentPages.Insert(0, new WizardPageDummy
                {
                    DataContext = new WizardPageDummyViewModel(Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.WizardExtensionPageHostName_DisplayName)
                    {
                        IsCompletedPage = true
                    }
                });
            }

            return contentPages;
        }

        /// <summary>
        /// These four getters hand the base class the sub-models that GetViewModel built, so the
        /// review, creating, summary and error pages share state with the content pages.
        /// </summary>
        protected override ReviewSettingsViewModelBase GetPluggableReviewSettingsViewModel()
        {
            return ViewModel.ReviewSettings;
        }

        protected override CreatingViewModel GetPluggableCreatingViewModel()
        {
            return ViewModel.Creating;
        }

        protected override SummaryViewModelBase GetPluggableSummaryViewModel()
        {
            return ViewModel.Summary;
        }

        protected override ErrorViewModel GetErrorViewModel()
        {
            return ViewModel.Error;
        }

        #endregion Overrides

        #region Private Methods

        private static StoresSummaryViewModel BuildSummaryViewModel(CreatingStoreViewModel creatingStoreViewModel)
        {
            var viewModel = new StoresSummaryViewModel(creatingStoreViewModel
                                                       );
            return viewModel;
        }

        /// <summary>
        /// The nested initializer sets Option on the ObrotroOnlineViewModel instance that the
        /// GoToMeetingViewModel constructor created; it does not replace that instance. This is why
        /// a private setter is enough.
        /// </summary>
        private static GoToMeetingViewModel BuildGoToMeetingViewModel()
        {
            var goToMeetingViewModel = new GoToMeetingViewModel
            {
                ObrotroOnlineViewModel =
                {
                    Option = GoToMeetingOption.WithPlugin
                }
            };

            return goToMeetingViewModel;
        }

        /// <summary>
        /// Build order matters: ServiceLocation, DeliveryControllers, GoToMeeting and Error must
        /// exist before Creating, which keeps references to them, and Creating must exist before
        /// Summary, which reads the created store from it.
        /// </summary>
        private CreateStoreViewModel GetViewModel()
        {
            var viewModel = IoC.Resolve<CreateStoreViewModel>();
            viewModel.ServiceLocation = BuildServiceLocationViewModel();
            viewModel.DeliveryControllers = new DeliveryControllersViewModel();
            viewModel.GoToMeeting = BuildGoToMeetingViewModel();
            viewModel.Error = new ErrorViewModel();
            // The creating step receives these same instances rather than copies of their values.
            // It therefore reads the user's final choices when it runs, not the values at
            // construction time.
            viewModel.Creating = BuildCreatingStoreViewModel(viewModel.ServiceLocation, AuthenticationSiteSummary, viewModel.DeliveryControllers, viewModel.GoToMeeting, viewModel.Error);
            // Creating was just set to a CreatingStoreViewModel, so this as-cast yields that
            // instance and not null.
            viewModel.Summary = BuildSummaryViewModel(viewModel.Creating as CreatingStoreViewModel);
            return viewModel;
        }

        private StoreServiceLocationViewModel BuildServiceLocationViewModel()
        {
            return new StoreServiceLocationViewModel(UtilitiesBL, IisBL);
        }

        private CreatingStoreViewModel BuildCreatingStoreViewModel(ServiceLocationViewModel serviceLocationViewModel, SiteSummaryBase authenticationSiteSummary, DeliveryControllersViewModel deliveryControllersViewModel, GoToMeetingViewModel goToMeetingViewModel, ErrorViewModel errorViewModel)
        {
            var viewModel = new CreatingStoreViewModel(authenticationSiteSummary, serviceLocationViewModel, StoresBL, deliveryControllersViewModel, goToMeetingViewModel, errorViewModel);
            return viewModel;
        }

        #endregion Private Methods
    }
}
