/*
 * Plugs three placeholder pages into a scope node's wizard and supplies nothing else.
 * GetWizardContentPages returns a new WizardPageDummy for store name, delivery controllers and
 * remote access, in that order. Each page gets a WizardPageDummyViewModel carrying its display
 * name from resources. The initialize methods do nothing, and the review, summary and creating
 * view models are all null.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Extensions
{
    using Properties;
    using SnapIn.Interfaces.Plugin;
    using SnapIn.Interfaces.Plugin.Abstractions;
    using System.Collections.Generic;
    using Presentation.WizardDialog;
    using Presentation.WizardDialog.ViewModels;

    [PluggableScopeNodeWizardExtension]
    public class FTUWizardExtension : IPluggableWizardExtension
    {
        #region Implementation of IPluggableWizardExtension

        public void InitializeExtension(IPluggableScopeNode scopeNode)
        {
        }

        public void InitializeWizard(WizardViewModelBase wizardViewModel)
        {
        }

        public IEnumerable<WizardPageBase> GetWizardContentPages()
        {
            var wizardPageRemoteAccessControl = new WizardPageDummy
            {
                DataContext = new WizardPageDummyViewModel(Resources.WizardPageStoreName_DisplayName)
            };

            var wizardPageDeliveryControllersViewModel = new WizardPageDummy
            {
                DataContext = new WizardPageDummyViewModel(Resources.WizardPageDeliveryControllers_DisplayName)
            };

            var wizardPageRemoteAccess = new WizardPageDummy
            {
                DataContext = new WizardPageDummyViewModel(Resources.WizardExtensionPageRemoteAccess_DisplayName)
            };

            // The list order fixes the page order. A new list with new pages is built on every
            // call, so each caller gets separate instances.
            var wizardPages = new List<WizardPageBase>
            {
                wizardPageRemoteAccessControl,
                wizardPageDeliveryControllersViewModel,
                wizardPageRemoteAccess
            };

            return wizardPages;
        }

        public ReviewSettingsViewModelBase GetWizardReviewSettingsViewModel()
        {
            // All three getters return null, so this extension contributes no review, summary or
            // creating view model.
            return null;
        }

        public SummaryViewModelBase GetWizardSummaryViewModel()
        {
            return null;
        }

        public CreatingViewModel GetWizardCreatingViewModel()
        {
            return null;
        }

        #endregion
    }
}
