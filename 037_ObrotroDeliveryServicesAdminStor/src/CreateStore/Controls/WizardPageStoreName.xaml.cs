/*
 * Wizard page with id StoreNamePage that loads its XAML and, through the second constructor, binds
 * a ServiceLocationViewModel as its data context.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageStoreName.xaml
    /// </summary>
    public partial class WizardPageStoreName : WizardPageBase
    {
        public const string PageId = "StoreNamePage";

        public WizardPageStoreName() : base(PageId)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() sets the page id and loads the markup before the data context is
        /// assigned.
        /// </summary>
        public WizardPageStoreName(ServiceLocationViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
