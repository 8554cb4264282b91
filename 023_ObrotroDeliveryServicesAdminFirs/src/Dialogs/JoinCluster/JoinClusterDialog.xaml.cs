/*
 * Dialog code-behind that defers the view model's Initialize until WPF raises Loaded, so it runs
 * once the dialog is shown rather than during construction; WPF can raise Loaded again if the
 * dialog is reloaded, which calls Initialize again.
 */
namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Dialogs.JoinCluster
{
    using System.Windows;
    using System.Windows.Controls;

    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;

    public partial class JoinClusterDialog
    {
        //
        // Constructors

        public JoinClusterDialog()
        {
            InitializeComponent();
            InitializeViewModel();

            Loaded += StartJoinCluster;
        }

        private void StartJoinCluster(object sender, RoutedEventArgs routedEventArgs)
        {
            ViewModel.Initialize();
        }
    }
}
