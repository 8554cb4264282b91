/*
 * Plugs a wizard extension into a scope node that adds only a creating step. It returns null for
 * content pages, review settings and summary, and its creating view model is built in
 * InitializeExtension.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.CreateService
{
    [PluggableScopeNodeWizardExtension]
    public class CreateAuthWizardExtension : IPluggableWizardExtension
    {
        ExtensionCreatingAuthServiceViewModel extensionCreatingAuthServiceViewModel;


        public void InitializeExtension(IPluggableScopeNode scopeNode)
        {
            // GetWizardCreatingViewModel returns this field, so it gives null until
            // InitializeExtension has run; each call builds a new view model and replaces the
            // previous one.
            extensionCreatingAuthServiceViewModel = new ExtensionCreatingAuthServiceViewModel();
        }

        /// <summary>
        /// Nothing from the controlling wizard is kept.
        /// </summary>
        public void InitializeWizard(WizardViewModelBase controllerWizardViewModel)
        {
        }

        public IEnumerable<WizardPageBase> GetWizardContentPages()
        {
            return null;
        }

        public ReviewSettingsViewModelBase GetWizardReviewSettingsViewModel()
        {
            return null;
        }

        public SummaryViewModelBase GetWizardSummaryViewModel()
        {
            return null;
        }

        public CreatingViewModel GetWizardCreatingViewModel()
        {
            return extensionCreatingAuthServiceViewModel;
        }
    }
}
