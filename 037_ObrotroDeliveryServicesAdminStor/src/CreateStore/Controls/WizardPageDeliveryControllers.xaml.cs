/*
 * Wizard page registered under the id StoreDeliveryControllersPage. The parameterless constructor
 * loads the XAML, and the other constructor also binds a WizardPageDeliveryControllersViewModel as
 * the data context.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageDeliveryControllers.xaml
    /// </summary>
    public partial class WizardPageDeliveryControllers : WizardPageBase
    {
        public const string PageId = "StoreDeliveryControllersPage";

        public WizardPageDeliveryControllers()
            : base(PageId)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs before the data
        /// context is set.
        /// </summary>
        public WizardPageDeliveryControllers(WizardPageDeliveryControllersViewModel viewModel)
            : this()
        {
            DataContext = viewModel;
        }
    }
}
