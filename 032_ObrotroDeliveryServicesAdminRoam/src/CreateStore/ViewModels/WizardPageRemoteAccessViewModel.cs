/*
 * Wizard page state that wraps a RemoteAccessViewModel and mirrors its validity. Construction
 * creates the inner model, asks it to load gateways, subscribes to its PropertyChanged and
 * validates once. Each later property change on the inner model copies its IsValid into both
 * IsValid and HasAllData, and copies its InvalidReason. The page sets Dispatcher only after
 * construction, so GetGateways runs before any dispatcher reaches the inner model.
 */
using System.ComponentModel;
using System.Windows.Threading;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.CreateStore.ViewModels
{
    public class WizardPageRemoteAccessViewModel : WizardPageViewModelBase
    {
        private Dispatcher dispatcher;

        public WizardPageRemoteAccessViewModel()
        {
            RemoteAccessViewModel = new RemoteAccessViewModel();
            RemoteAccessViewModel.GetGateways();
            RemoteAccessViewModel.PropertyChanged += OnRemoteAccessViewModelPropertyChanged;
            // This initial call sets the page state from the inner model as it stands after
            // GetGateways, before any change event has arrived.
            Validate();
        }

        public RemoteAccessViewModel RemoteAccessViewModel { get; private set; }

        void OnRemoteAccessViewModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Any property change, not only a validity change, triggers revalidation.
            Validate();
        }

        public override string DisplayName
        {
            get
            {
                return Resources.WizardPageRemoteAccess_DisplayName;
            }
        }

        public Dispatcher Dispatcher
        {
            get
            {
                return dispatcher;
            }
            set
            {
                dispatcher = value;
                // The dispatcher is forwarded so the inner model uses the same UI thread as the
                // page.
                RemoteAccessViewModel.Dispatcher = value;
            }
        }

        public override void OnShow()
        {
        }

        void Validate()
        {
            // HasAllData is tied to validity, so the wizard cannot advance past this page while
            // the inner model is invalid.
            HasAllData = IsValid = RemoteAccessViewModel.IsValid;
            InvalidReason = RemoteAccessViewModel.InvalidReason;
        }
    }
}
