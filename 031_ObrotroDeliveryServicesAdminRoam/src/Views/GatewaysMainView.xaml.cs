using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;
using Microsoft.ManagementConsole;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
    /// <summary>
    /// Interaction logic for gatewaysmainview.xaml
    /// </summary>
    public partial class GatewaysMainView : UserControl, IFormViewControl
    {
        #region Constructor

        public GatewaysMainView()
        {
            InitializeComponent();
        }

        #endregion Constructor



        #region IFormViewControl

        /// <summary>
        /// Binds the control to the gateways view model for the given console view.
        /// </summary>
        /// <param name="view">The console form view hosting this control.</param>
        public void Initialize(FormView view)
        {
            // The view model comes from the container, not from new, so its own dependencies are
            // supplied at resolve time.
            GatewaysViewModel objGatewaysViewModel = IoC.Resolve<GatewaysViewModel>();
            Logger.TraceInfo("GatewaysMainView Initialize routine called");
            objGatewaysViewModel.View = view;
            // Hands over this control's UI-thread dispatcher, tying the view model to the thread
            // that owns the control.
            objGatewaysViewModel.Dispatcher = this.Dispatcher;
            // DataContext is set last so bindings attach only after View and Dispatcher are
            // assigned.
            this.DataContext = objGatewaysViewModel;
        }

        #endregion

    }
}
