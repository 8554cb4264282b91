/*
 * Dialog view model that asks listeners on the shared event aggregator whether the chosen
 * delegation setting may be applied. It marks the dialog valid only if no handler cancels the
 * published change.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Dialogs.ConfigureDelegatedAuthentication
{
    public class ConfigureDelegatedAuthenticationViewModel : CustomMessageBoxViewModel
    {
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// The aggregator is resolved from the container at construction rather than injected, so
        /// it must be registered before this dialog is created.
        /// </summary>
        public ConfigureDelegatedAuthenticationViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            eventAggregator = IoC.Resolve<IEventAggregator>();
        }

        public bool FullyDelegateCredentialValidation { get; set; }

        protected override void ValidateInternal()
        {
            var eventArgs = new PropertyChangingEventArgs("ConfigureDelegatedAuthentication", FullyDelegateCredentialValidation);
            eventAggregator.GetEvent<PropertyChangingEvent>().Publish(eventArgs);

            // Cancel is read after Publish returns, so any handler that set it to true makes the
            // dialog invalid.
            IsValid = !eventArgs.Cancel;
        }
    }
}
