/*
 * Code-behind for the remote access page of the create-store wizard, registered under PageId. The
 * view-model constructor chains to the parameterless one, so the XAML is loaded before DataContext
 * is set, and then hands the page's Dispatcher to the view model, which forwards it to its inner
 * RemoteAccessViewModel.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageRemoteAccess.xaml
    /// </summary>
    public partial class WizardPageRemoteAccess : WizardPageBase
    {
        public const string PageId = "StoreRemoteAccessPage";

        public WizardPageRemoteAccess()
            : base(PageId)
        {
            InitializeComponent();
        }

        public WizardPageRemoteAccess(WizardPageRemoteAccessViewModel viewModel)
            : this()
        {
            DataContext = viewModel;
            viewModel.Dispatcher = Dispatcher;
        }
    }
}
