/*
 * Backs the welcome screen with two commands that announce the user's choice, creating a new
 * cluster or joining an existing one, as aggregator events for other components to handle. It also
 * turns each ServiceRefreshStartedEvent into a WelcomeScreenLoadingEvent carrying true, the
 * counterpart of the false that WelcomeScreen.Initialize publishes.
 */
namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Controls
{
    using System;
    using System.Windows.Input;

    using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    using Microsoft.ManagementConsole;
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Composite.Presentation.Commands;

    public class WelcomeScreenViewModel : IScopeNodeView
    {
        //
        // Constructors

        public WelcomeScreenViewModel()
        {
            Logger.TraceInfo("Initializing WelcomeScreenViewModel for FirstTimeConfigurationScopeNode.");

            EventAggregator = IoC.Resolve<IEventAggregator>();
            EventAggregator.GetEvent<ServiceRefreshStartedEvent>().Subscribe(_ => EventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Publish(true));
        }

        //
        // Command properties

        public ICommand NewClusterDeploymentCommand
        {
            // Each read builds a new DelegateCommand; it holds no state, ignores its parameter and
            // publishes the event with EventArgs.Empty.
            get
            {
                return new DelegateCommand<object>(_ =>
                {
                    Logger.TraceInfo("FirstTimeConfig NewClusterDeploymentCommand clicked");
                    EventAggregator.GetEvent<NewClusterDeploymentEvent>().Publish(EventArgs.Empty);
                });
            }
        }

        public ICommand JoinClusterDeploymentCommand
        {
            get
            {
                return new DelegateCommand<object>(_ =>
                {
                    Logger.TraceInfo("FirstTimeConfig JoinClusterDeploymentCommand clicked");
                    EventAggregator.GetEvent<JoinClusterDeploymentEvent>().Publish(EventArgs.Empty);
                });
            }
        }

        //
        // Properties

        public FormView View { get; set; }
        private IEventAggregator EventAggregator { get; set; }
    }
}
