/*
 * Fills the final summary page from the store the creating step produced, with a title naming it
 * and one linked bullet item.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class StoresSummaryViewModel : SummaryViewModelBase
    {
        /// <summary>
        /// Identifier of the single bullet item added below, for code that needs to find it by ID.
        /// </summary>
        public const string StoreAvailableBulletItemId = "StoreAvailableBulletItem";
        private readonly CreatingStoreViewModel creatingStoreViewModel;

        public StoresSummaryViewModel(CreatingStoreViewModel creatingService) 
        {
            if (creatingService != null)
            {
                this.creatingStoreViewModel = creatingService;
            }
        }

        public SiteSummaryBase SiteSummary { get; private set; }
        
        public override void OnShow()
        {
            // The store summary is taken once, on the first show; later shows reuse it even if the
            // creating step's value changes.
            if (SiteSummary == null)
            {
                SiteSummary = creatingStoreViewModel.StoreSiteSummary;
            }
            PopulateViewModelData();
        }
        
        private void PopulateViewModelData()
        {
            // Clearing first means showing the page again rebuilds one bullet item rather than
            // adding a duplicate.
            BulletItems.Clear();
            Title = string.Format(Resources.WizardPageSummary_SetupIsComplete, SiteSummary.IISSiteDetails.FriendlyName);
            BulletItems.Add(new BulletItemViewModel(StoreAvailableBulletItemId, 
                Resources.WizardPageSummary_StoreAvailable, 
                new DelegateCommand<object>(_ => BulletItemViewModel.NavigateToUrl(Resources.WizardPageSummary_LearMore_HelpUrl)))
                {
                    Description = Resources.WizardPageSummary_UseEmailAddressForDiscovery
                });
        }
    }
}
