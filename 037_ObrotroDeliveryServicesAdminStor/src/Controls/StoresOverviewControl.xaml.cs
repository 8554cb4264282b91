/*
 * Form view control for the MMC snap-in. Initialize takes a StoresViewModel from the IoC
 * container, hands it the form view and this control's dispatcher, and makes it the data context.
 */
using System.Windows.Controls;
using Microsoft.ManagementConsole;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
    /// <summary>
    /// Interaction logic for StoresOverviewControl.xaml
    /// </summary>
    public partial class StoresOverviewControl : UserControl, IFormViewControl
    {
        public StoresOverviewControl()
        {
            InitializeComponent();
        }
        public void Initialize(FormView view)
        {
            var viewModel = IoC.Resolve<StoresViewModel>();
            viewModel.View = view;
            viewModel.Dispatcher = this.Dispatcher;
            DataContext = viewModel;
        }
    }
}
