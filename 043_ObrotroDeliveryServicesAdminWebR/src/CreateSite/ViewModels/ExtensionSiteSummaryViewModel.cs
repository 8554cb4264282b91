namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.ViewModels
{
    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Properties;

    using Microsoft.Practices.Composite.Presentation.Commands;

    /// <summary>
    /// The Extension Site summary view model object.
    /// </summary>
    public class ExtensionSiteSummaryViewModel 
        : SummaryViewModelBase
    {
        /// <summary>
        /// Constant for bullet item id.
        /// </summary>
        private const string StoreAvailableBulletItemId = "StoreAvailableBulletItem";

        /// <summary>
        /// Constant for bullet item id.
        /// </summary>
        public const string WebsiteCreatedBulletItemId = "WebsiteCreatedBulletItem";
        
        /// <summary>
        /// Creating site object.
        /// </summary>
        private readonly CreatingSiteViewModel creatingSiteViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensionSiteSummaryViewModel"/> class.
        /// </summary>
        public ExtensionSiteSummaryViewModel(CreatingSiteViewModel viewModel)
        {
            creatingSiteViewModel = viewModel;
        }

        /// <summary>
        /// Called when [show], after which UI elements are bound.
        /// </summary>
        public override void OnShow()
        {
            // Captured once so the link and description use the same URL; throws if the creating
            // page left SiteSummary null.
            var storeUrl = creatingSiteViewModel.SiteSummary.Url;

            // Items are added without clearing, so showing the page twice adds a second entry.
            BulletItems.Add(
                new BulletItemViewModel(
                    WebsiteCreatedBulletItemId, 
                    Resources.WizardPageSummary_WebSiteCreated, 
                    new DelegateCommand<object>(obj => BulletItemViewModel.NavigateToUrl(storeUrl)))
                {
                    // InsertRelativeToId places this bullet next to the store-available item
                    // rather than at the end.
                    Description = string.Format(Resources.WizardPageSummary_TryOutStore, storeUrl),
                    InsertRelativeToId = StoreAvailableBulletItemId
                });
        }
    }
}
