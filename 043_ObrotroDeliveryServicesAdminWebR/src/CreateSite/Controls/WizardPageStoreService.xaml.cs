/*
 * A wizard page whose XAML is loaded on construction, optionally bound to a supplied
 * StoreUrlViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageStoreService.xaml
    /// </summary>
    public partial class WizardPageStoreService : WizardPageBase
    {

        #region Construction and Destruction

        public WizardPageStoreService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the elements exist before binding.
        /// </summary>
        public WizardPageStoreService(StoreUrlViewModel viewModel)
            : this()
        {
            // Child elements inherit this data context, so their bindings resolve against the view
            // model.
            this.DataContext = viewModel;
        }

        #endregion

    }
}
