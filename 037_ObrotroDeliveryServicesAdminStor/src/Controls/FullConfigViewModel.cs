/*
 * View model that resolves an event aggregator and a navigator from the IoC container. Navigation
 * goes to the scope node's plugin, and the create command asks for the Stores wizard by publishing
 * an event.
 */
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
    public class FullConfigViewModel
    {
        public FullConfigViewModel(PluggableScopeNodeBase scopeNode)
        {
            this.EventAggregator = IoC.Resolve<IEventAggregator>();
            this.Navigator = IoC.Resolve<INavigator>();
            NavigateCommand = new DelegateCommand<object>(
               _ => Navigator.ShowNode(scopeNode.PluginName));

            // Publishes false on the welcome-screen loading event as soon as the view model is
            // built.
            this.EventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Publish(false);
        }

        private IEventAggregator EventAggregator { get; set; }
        private INavigator Navigator { get; set; }

        public ICommand NavigateCommand { get; set; }

        /// <summary>
        /// Each read builds a new command; it publishes RequestShowWizardEvent with the "Stores"
        /// service name to whatever subscribes.
        /// </summary>
        public ICommand CreateCommand
        {
            get
            {
                return new DelegateCommand<object>(
                    _ => this.EventAggregator.GetEvent<RequestShowWizardEvent>().Publish(new ServiceEventArgs("Stores")));
            }
        }
    }
}
