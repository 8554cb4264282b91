namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.ViewModels
{
    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Properties;

    using Microsoft.Practices.Composite.Presentation.Commands;

    /// <summary>
    /// The Site summary view model.
    /// </summary>
    public class SiteSummaryViewModel : SummaryViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SiteSummaryViewModel"/> class.
        /// </summary>
        public SiteSummaryViewModel(CreatingSiteViewModel creatingsite)
        {
            CreatingSiteViewModel = creatingsite;
            // Mode is always Full here; nothing shown changes it.
            Mode = OperationMode.Full;
        }

        /// <summary>
        /// Gets or sets the operation mode.
        /// </summary>
        /// <value>The operation mode.</value>
        private OperationMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the name of the web receiver store.
        /// </summary>
        /// <value>The name of the web receiver store.</value>
        private string StoreFriendlyName { get; set; }

        /// <summary>
        /// Gets or sets the web receiver store URL.
        /// </summary>
        /// <value>The web receiver store URL.</value>
        private string StoreUrl { get; set; }

        /// <summary>
        /// Gets or sets the creating site view model properties.
        /// </summary>
        /// <value>The creating site view model properties.</value>
        private CreatingSiteViewModel CreatingSiteViewModel { get; set; }

        /// <summary>
        /// Called when [show].
        /// </summary>
        public override void OnShow()
        {
            Logger.TraceInfo("SiteSummaryViewModel.OnShow");

            StoreFriendlyName = CreatingSiteViewModel.SiteSummary.IISSiteDetails.FriendlyName;
            StoreUrl = CreatingSiteViewModel.SiteSummary.Url;
            PopulateViewModelData();
        }

        /// <summary>
        /// Populates the view model data based on the created site.
        /// </summary>
        private void PopulateViewModelData()
        {
            // Cleared first so showing the summary again does not duplicate the bullet.
            BulletItems.Clear();

            // The title uses the IIS friendly name of the site, not the store's own friendly name.
            Title = string.Format(Resources.WizardPageSummary_StoreIsReady, StoreFriendlyName);

            BulletItems.Add(new BulletItemViewModel(
                                Resources.WizardPageSummary_TryOutTheStore,
                                new DelegateCommand<object>(obj => BulletItemViewModel.NavigateToUrl(StoreUrl)))
                                {
                                    Description = string.Format(Resources.WizardPageSummary_StoreLink, StoreUrl)
                                });

            Logger.TraceInfo("Bullet Items Count: {0} HasBulletItems is set to {1}", BulletItems.Count, HasBulletItems);
            Logger.TraceInfo("Summary Groups Count: {0} HasSummaryGroup is set to {1}", SummaryGroups.Count, HasSummaryGroups);
        }
    }
}
