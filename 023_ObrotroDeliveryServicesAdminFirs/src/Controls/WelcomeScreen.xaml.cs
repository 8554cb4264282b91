/*
 * Code-behind for the first-time configuration welcome screen, whose view model lives in the WPF
 * DataContext. Initialize must be called with the hosting FormView: it resolves a fresh view model
 * from the IoC container and publishes events that clear the loading indicator and any error.
 */
namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    using Microsoft.ManagementConsole;
    using Microsoft.Practices.Composite.Events;

    public partial class WelcomeScreen
    {
        //
        // Constructors

        public WelcomeScreen()
        {
            Logger.TraceInfo("WelcomeScreen Constructor");
            InitializeComponent();

            EventAggregator = IoC.Resolve<IEventAggregator>();
        }

        //
        // Properties

        internal WelcomeScreenViewModel ViewModel
        {
            // The cast throws if DataContext holds anything other than a WelcomeScreenViewModel.
            get
            {
                return (WelcomeScreenViewModel)this.DataContext;
            }

            set
            {
                this.DataContext = value;
            }
        }
 
        private IEventAggregator EventAggregator { get; set; }

        //
        // Interface methods

        internal void Initialize(FormView view)
        {
            Logger.TraceInfo("Initializing First Time Configuration Welcome Screen");

            ViewModel = IoC.Resolve<WelcomeScreenViewModel>();
            ViewModel.View = view;

            // Publishing false and null resets the loading and error displays each time the screen
            // is initialized.
            EventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Publish(false);
            EventAggregator.GetEvent<WelcomeScreenErrorEvent>().Publish(null);
        }
    }
}
