namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

    /// <summary>
    /// The PluggableScopeNodeFramework wizard extension interface.
    /// </summary>
    /// <remarks>
    /// All PluggableScopeNodeFramework Wizard Extensions must implement this object.
    /// </remarks>
    public interface IPluggableWizardExtension
    {
        /// <summary>
        /// Allows access to the Scope Node Model present at the time the extension is initialized.
        /// </summary>
        /// <param name="scopeNode">The PluggableScopeNodeFramework.</param>
        void InitializeExtension(IPluggableScopeNode scopeNode);

        /// <summary>
        /// Allows access to the Wizard Results and IsValid flag.
        /// </summary>
        /// <param name="wizardViewModel">The view model.</param>
        void InitializeWizard(WizardViewModelBase wizardViewModel);

        /// <summary>
        /// Allows the Extension to add pages to the Wizard Sequence.
        /// </summary>
        /// <returns>An ordered list of pages.</returns>
        IEnumerable<WizardPageBase> GetWizardContentPages();

        /// <summary>
        /// Allows the Extension to add a set of Review Setting(s) to the 
        /// Wizard main Review Page. <see cref="ReviewSettingsViewModelBase"/>
        /// </summary>
        /// <returns>
        /// The review settings page view model.
        /// </returns>
        ReviewSettingsViewModelBase GetWizardReviewSettingsViewModel();

        /// <summary>
        /// Allows the Extension to display a message to the user after the wizard has finished.
        /// </summary>
        /// <returns>
        /// The summary view model.
        /// </returns>
        SummaryViewModelBase GetWizardSummaryViewModel();

        /// <summary>
        /// Allows the Extension to display messages or an image in the creation phase. 
        /// </summary>
        /// <returns>
        /// The creating view model.
        /// </returns>
        CreatingViewModel GetWizardCreatingViewModel();
    }
}
