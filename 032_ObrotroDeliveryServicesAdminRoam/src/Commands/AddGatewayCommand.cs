/*
 * A command tied to a RemoteAccessViewModel that, when run, only publishes a
 * RequestShowWizardEvent carrying "Gateways" through the shared event aggregator, leaving any
 * follow-up to subscribers.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Microsoft.Practices.Composite.Events;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Commands
{
    public class AddGatewayCommand : CommandBase<RemoteAccessViewModel>
    {
        #region Private Members

        private readonly IEventAggregator eventAggregator;

        #endregion

        #region Constructors

        public AddGatewayCommand(RemoteAccessViewModel viewModel)
            : base(viewModel)
        {
            // Resolved once per instance from the container, so IEventAggregator must be
            // registered before this command is constructed.
            eventAggregator = IoC.Resolve<IEventAggregator>();
        }
        #endregion

        public override bool CanExecute(object parameter)
        {
            // Always enabled, whatever the parameter.
            return true;
        }

        public override void Execute(object parameter)
        {
            // The parameter is ignored, and the second argument is always null.
            eventAggregator.GetEvent<RequestShowWizardEvent>()
                .Publish(new ServiceEventArgs("Gateways", null));
        }

    }
}
