/*
 * Fills the root node's form view. Initialize attaches a resolved view model and registers the
 * form view on the node. When the snap-in is enabled, it adds each plug-in control offered for the
 * "Root" view. When the snap-in is disabled or the node is in full-config mode, it then publishes
 * events the view model listens to: they clear loading, clear any refresh error and report whether
 * the console is enabled.
 */
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Microsoft.ManagementConsole;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Root
{
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// Interaction logic for DeliveryServicesWelcomeScreen.xaml
    /// </summary>
    public partial class DeliveryServicesWelcomeScreen : UserControl, IFormViewControl
    {
        public DeliveryServicesWelcomeScreen()
        {
            Logger.TraceInfo("Construct DeliveryServicesWelcomeScreen");
            InitializeComponent();
        }

        public DeliveryServicesWelcomeScreenViewModel ViewModel
        {
            get { return (DeliveryServicesWelcomeScreenViewModel)DataContext; }
            set { DataContext = value; }
        }

        public void Initialize(FormView view)
        {
            Logger.TraceInfo("Initialize DeliveryServicesWelcomeScreen");

            // Resolving the view model first means its constructor has already subscribed to the
            // events published at the end of this method.
            ViewModel = IoC.Resolve<DeliveryServicesWelcomeScreenViewModel>();
            ViewModel.View = view;

            // add any plugin controls
            DeliveryServicesNode scopeNode = (DeliveryServicesNode)view.ScopeNode;
            scopeNode.View = view;

            bool isSnapInEnabled = scopeNode.SnapIn.GetIsEnabled();

            if (isSnapInEnabled)
            {
                foreach (var plugin in ((DeliveryServicesNode)view.ScopeNode).Plugins)
                {
                    // Plug-ins that return null for the "Root" view add nothing; the others are
                    // appended to the panel in plug-in order.
                    var control = ((IPluggableScopeNodeOperation)plugin).GetViewControl(view, "Root");
                    if (control != null)
                    {
                        this.Panel.Children.Add(control);
                    }
                }
            }

            var mode = ((DeliveryServicesNode)view.ScopeNode).Mode;

            // In the remaining case, enabled and in initial-config mode, nothing is published and
            // the view model keeps its loading and error state.
            if (!isSnapInEnabled || mode == OperationMode.FullConfig)
            {
                // Publish the console property changed event to the event aggregator
                var eventAggregator = IoC.Resolve<IEventAggregator>();
                //  Send a null error, so the view can remove it.
                eventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Publish(false);
                eventAggregator.GetEvent<WelcomeScreenErrorEvent>().Publish(null);
                eventAggregator.GetEvent<ConsolePropertyChangedEvent>().Publish(new ConsolePropertyChangedEventArgs(ConsoleProperty.ConsoleEnabled, isSnapInEnabled));
            }
        }
    }
}
