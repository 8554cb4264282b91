/*
 * Adds a remote-access page to the store-creation wizard and supplies the summary and creating
 * view models that go with it. The scope node hands over its authentication site summary in
 * InitializeExtension. InitializeWizard then builds one remote-access page view model seeded with
 * that summary. The page and the creating view model share that page view model, and the summary
 * and creating view models share the stored wizard view model, so both initialisers must run
 * before the other methods.
 */
namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Extensions
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.CreateStore.Controls;
    using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.CreateStore.ViewModels;
    using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
    using Obrotro.DeliveryServices.Admin.Stores;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    [PluggableScopeNodeWizardExtension]
    public class StoreWizardExtension : IPluggableWizardExtension
    {
        /// <summary>
        /// Wizard view model kept from InitializeWizard and handed to the summary and creating view
        /// models.
        /// </summary>
        private WizardViewModelBase wizardViewModelBase;

        private WizardPageRemoteAccessViewModel wizardPageRemoteAccessViewModel;

        private SiteSummaryBase AuthenticationSiteSummary { get; set; }

        public void InitializeExtension(IPluggableScopeNode scopeNode)
        {
            Logger.TraceInfo("StoreWizardExtension.InitializeExtension");
            // Throws InvalidCastException unless the node is a StoresNode; InitializeWizard reads
            // the stored summary later.
            this.AuthenticationSiteSummary = ((StoresNode)scopeNode).AuthContext;
        }

        public void InitializeWizard(WizardViewModelBase wizardViewModel)
        {
            Logger.TraceInfo("StoreWizardExtension.InitializeWizard: wizardViewModel.GetType().FullName={0}", wizardViewModel.GetType().FullName);
            this.wizardViewModelBase = wizardViewModel;
            this.wizardPageRemoteAccessViewModel = new WizardPageRemoteAccessViewModel();
            // Copies the summary captured in InitializeExtension; if that method has not run yet,
            // null is copied.
            this.wizardPageRemoteAccessViewModel.RemoteAccessViewModel.AuthSiteSummary = AuthenticationSiteSummary;
        }

        public IEnumerable<WizardPageBase> GetWizardContentPages()
        {
            Logger.TraceInfo("StoreWizardExtension.GetWizardContentPages");
            List<WizardPageBase> wizardContentPages = new List<WizardPageBase>
            {
                new WizardPageRemoteAccess(this.wizardPageRemoteAccessViewModel)                                                      
            };

            return wizardContentPages;
        }

        public ReviewSettingsViewModelBase GetWizardReviewSettingsViewModel()
        {
            // This extension contributes no review-settings view model.
            return null;
        }

        public SummaryViewModelBase GetWizardSummaryViewModel()
        {
            return new StoreSummaryExtension(this.wizardViewModelBase);
        }

        public CreatingViewModel GetWizardCreatingViewModel()
        {
            // Passes the RemoteAccessViewModel of the same page view model the wizard page was
            // built from, so the creating step works with that page's remote-access view model.
            return new StoreExtensionCreatingViewModel(this.wizardViewModelBase, this.wizardPageRemoteAccessViewModel.RemoteAccessViewModel);
        }
    }
}
