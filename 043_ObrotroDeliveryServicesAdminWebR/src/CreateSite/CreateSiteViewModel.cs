using System.Windows;
using System.Linq.Expressions;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils;

using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite
{
    /// <summary>
    /// ViewModel for the "Create WebReceiver site" wizard, containing all the parameters to be used for creation.
    /// </summary>
    public class CreateSiteViewModel : WizardViewModelBase
    {
        /// <summary>
        /// Gets or sets the View Model for service locations.
        /// </summary>
        public SiteLocationViewModel ServiceLocation { get; set; }

        /// <summary>
        /// Gets or sets the View Model for store URL.
        /// </summary>
        public StoreUrlViewModel StoreUrl { get; set; }

    }
}
