/*
 * Contributes the creating and summary steps to a pluggable scope-node wizard without adding any
 * pages. Calls must come in order. InitializeExtension stores the scope node, then
 * InitializeWizard wraps that node and the host wizard's view model in an
 * ExtensionCreatingSiteViewModel. Only after that can the creating and summary getters be used,
 * since both read that wrapper.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite
{
    using System;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
    using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.ViewModels;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    [PluggableScopeNodeWizardExtension]
    public class CreateSiteWizardExtension : IPluggableWizardExtension
    {
        #region Fields

        /// <summary>
        /// Null until InitializeWizard runs.
        /// </summary>
        private ExtensionCreatingSiteViewModel viewModel;

        private IPluggableScopeNode pluggableScopeNode;

        #endregion

        #region Public Methods

        #region IPluggableWizardExtension Members

        public void InitializeExtension(IPluggableScopeNode scopeNode)
        {
            if (scopeNode == null)
            {
                Logger.TraceError("CreateSiteWizardExtension-InitializeExtension, ScopeNode is null");
                throw new ArgumentNullException("scopeNode");
            }

            // Kept only to be handed to the creating view model in InitializeWizard. Calling
            // InitializeWizard before this method would store null there.
            this.pluggableScopeNode = scopeNode;
        }

        public void InitializeWizard(WizardViewModelBase wizardViewModel)
        {
            if (wizardViewModel == null)
            {
                Logger.TraceError("CreateSiteWizardExtension-InitializeWizard, ScopeNode is null");
                throw new ArgumentNullException("wizardViewModel");
            }

            viewModel = new ExtensionCreatingSiteViewModel()
                              {
                                  PluggableScopeNode = this.pluggableScopeNode,
                                  WizardViewModel = wizardViewModel
                              };
                              
        }

        public IEnumerable<WizardPageBase> GetWizardContentPages()
        {
            // Returns null rather than pages; this extension supplies neither content pages nor,
            // below, review settings.
            return null;
        }

        public ReviewSettingsViewModelBase GetWizardReviewSettingsViewModel()
        {
            return null;
        }

        public SummaryViewModelBase GetWizardSummaryViewModel()
        {
            // Reads through the wrapper built in InitializeWizard; calling this earlier
            // dereferences a null field.
            return viewModel.CreateSiteViewModel.Summary;
        }

        public CreatingViewModel GetWizardCreatingViewModel()
        {
            // The wrapper itself serves as the creating step.
            return viewModel;
        }

        #endregion

        #endregion
    }
}
