/*
 * Adds a roaming-service creation step to a scope-node wizard by supplying only the wizard's
 * "creating" view model. InitializeExtension registers one container-wide roaming business object,
 * then builds that view model. The content-page, review-settings and summary getters return null,
 * and InitializeWizard does nothing. InitializeExtension must run before
 * GetWizardCreatingViewModel, or the getter returns null.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Roaming.CreateRoamingServiceExtension.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Roaming.CreateRoamingServiceExtension
{
    [PluggableScopeNodeWizardExtension]
    public class CreateRoamingWizardExtension : IPluggableWizardExtension
    {
        private ExtensionCreatingRoamingServiceViewModel extensionCreatingRoamingServiceViewModel;

        public void InitializeExtension(IPluggableScopeNode scopeNode)
        {
            Logger.TraceInfo("CreateRoamingWizardExtension.InitializeExtension");

            // ContainerControlledLifetimeManager makes every later Resolve of IRoamingBL return
            // the same instance, so the view model's worker thread and its certificate event share
            // one object.
            IoC.RegisterType<IRoamingBL, RoamingModel.Powershell.RoamingBL>(new Unity.Lifetime.ContainerControlledLifetimeManager());
            // Resolving right after registering creates the shared instance now; the returned
            // reference is discarded.
            IoC.Resolve<IRoamingBL>();

            extensionCreatingRoamingServiceViewModel = new ExtensionCreatingRoamingServiceViewModel();
        }

        public void InitializeWizard(WizardViewModelBase wizardViewModel)
        {
            return;
        }

        public IEnumerable<Presentation.WizardDialog.WizardPageBase> GetWizardContentPages()
        {
            return null;
        }

        public Presentation.WizardDialog.ViewModels.ReviewSettingsViewModelBase GetWizardReviewSettingsViewModel()
        {
            return null;
        }

        public Presentation.WizardDialog.ViewModels.SummaryViewModelBase GetWizardSummaryViewModel()
        {
            return null;
        }

        public Presentation.WizardDialog.ViewModels.CreatingViewModel GetWizardCreatingViewModel()
        {
            // The same instance is returned on every call; it is null if InitializeExtension has
            // not run yet.
            return extensionCreatingRoamingServiceViewModel;
        }
    }
}
