namespace Obrotro.DeliveryServices.Admin.Authentication.Controls
{
    using System.Windows.Controls;

    using Microsoft.ManagementConsole;

    using Obrotro.DeliveryServices.Admin.Authentication.Models;
    using Obrotro.DeliveryServices.Admin.Utils;

    /// <summary>
    /// Interaction logic for AuthenticationOverviewControl.xaml
    /// </summary>
    public partial class AuthenticationOverviewControl : UserControl, IFormViewControl
    {
        /// <summary>
        /// Initializes a new instance of the AuthenticationOverviewControl class.
        /// </summary>
        public AuthenticationOverviewControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initialize axd binding model for authentication overview. AXD generated xaml which needed to link with binding model.
        /// This method called by framework before user interface loaded.
        /// </summary>
        /// <param name="view">instance of form view.</param>
        public void Initialize(FormView view)
        {
            // Each call resolves the model from the container.
            var model = IoC.Resolve<AuthenticationViewModel>();
            model.View = view;
            // The model gets this control's dispatcher so that its work can be marshalled back to
            // the UI thread that owns the page.
            model.Dispatcher = this.Dispatcher;
            // The data context is set last, so bindings first see a model whose view and
            // dispatcher are already filled in.
            this.DataContext = model;
        }
    }
}
