/*
 * Makes the same wizard request as the full-config create command, without navigation.
 * Construction publishes false on the welcome-screen loading event, and the button command
 * publishes a request for the Stores wizard.
 */
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
    public class InitialConfigViewModel
    {
        public InitialConfigViewModel()
        {
            this.EventAggregator = IoC.Resolve<IEventAggregator>(); 
            this.EventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Publish(false);
        }

        private IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// A new command instance is returned on every read.
        /// </summary>
        public ICommand ButtonClickCommand
        {
            get
            {
                return new DelegateCommand<object>(
                    _ => this.EventAggregator.GetEvent<RequestShowWizardEvent>().Publish(new ServiceEventArgs("Stores")));
            }
        }
    }
}
