/*
 * Code-behind for the propagation dialog: it gives the window's Dispatcher to the view model and
 * starts propagation once the window has loaded.
 */
#region Using Directives

using System.Windows;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

#endregion

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.PropagateConfiguration
{
    public partial class PropagateConfigurationDialog : MMCOkCancelDialog<PropagateConfigurationViewModel>
    {
        public PropagateConfigurationDialog()
        {
            InitializeComponent();
            InitializeViewModel();
            // Set before Loaded fires, so that Initialize can run StartPropagate through this
            // dispatcher.
            ViewModel.Dispatcher = Dispatcher;

            Loaded += StartPropagation;
        }

        private void StartPropagation(object sender, RoutedEventArgs routedEventArgs)
        {
            ViewModel.Initialize();
        }
    }
}
