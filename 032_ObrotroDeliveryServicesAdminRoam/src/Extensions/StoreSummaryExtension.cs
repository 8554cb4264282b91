/*
 * Adds a receiver-updates bullet to a store-creation wizard's summary page and, when that bullet's
 * command runs, opens receiver-update management for the store being created. OnShow registers the
 * bullet with a command bound to ManageReceiverUpdates. That method reads the wizard's Creating
 * view model at click time and acts only when it is a CreatingStoreViewModel.
 */
namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Extensions
{
    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;
    using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Stores;
    using Microsoft.Practices.Composite.Presentation.Commands;

    public class StoreSummaryExtension 
        : SummaryViewModelBase
    {
        #region Public Fields

        /// <summary>
        /// Identifier given to the bullet item so it can be found in BulletItems by id.
        /// </summary>
        public const string ReceiverUpdatesEnabledBulletItemId = "ReceiverUpdatesEnabledBulletItem";

        #endregion Public Fields

        #region Fields

        /// <summary>
        /// Wizard supplied at construction; its Creating view model is read only when the bullet
        /// command runs, not when the bullet is built.
        /// </summary>
        private readonly WizardViewModelBase wizardViewModel;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the StoreSummaryExtension class.
        /// </summary>
        /// <param name="viewModel">The view Model.</param>
        public StoreSummaryExtension(WizardViewModelBase viewModel)
        {
            this.wizardViewModel = viewModel;
        }

        #endregion Constructors

        /// <summary>
        /// Called when summary is shown.
        /// </summary>
        public override void OnShow()
        {
            // The command ignores its parameter and calls ManageReceiverUpdates.
            this.BulletItems.Add(new BulletItemViewModel(ReceiverUpdatesEnabledBulletItemId, Resources.WizardPageSummary_ReceiverUpdatesEnabled, new DelegateCommand<object>(obj => ManageReceiverUpdates()))
            {
                Description = Resources.WizardPageSummary_UpdatesAreCheckedAndDownloaded,
            });
        }

        /// <summary>
        /// Manages receiver update information for the store being created.
        /// </summary>
        private void ManageReceiverUpdates()
        {
            var viewmodel = this.wizardViewModel.Creating;
            // When Creating is null or of any other type, the `is` test is false and the command
            // does nothing.
            if (viewmodel is  CreatingStoreViewModel)
            {
                StoreSiteSummary storeSiteSummary = ((CreatingStoreViewModel)viewmodel).StoreSiteSummary;
                StoresViewExtension.ManageReceiverUpdates(storeSiteSummary, null);
            }

        }
    }
}
