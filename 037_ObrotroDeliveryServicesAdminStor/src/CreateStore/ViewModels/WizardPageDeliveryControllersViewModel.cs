/*
 * Wraps the delivery-controller list model as a create-store wizard page whose validity follows
 * that list. The constructor subscribes to the model's PropertyChanged and validates once, so the
 * page starts invalid until a controller is added. Every later change re-runs Validate, including
 * a change of selection.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    using Model;
    using Presentation.WizardDialog.ViewModels;
    using Properties;
    using System.ComponentModel;

    public class WizardPageDeliveryControllersViewModel : WizardPageViewModelBase
    {
        public WizardPageDeliveryControllersViewModel(DeliveryControllersViewModel deliveryControllersViewModel)
        {
            this.DeliveryControllersViewModel = deliveryControllersViewModel;
            this.DeliveryControllersViewModel.PropertyChanged += this.OnDeliveryControllersViewModelPropertyChanged;
            this.Validate();
        }

        private void OnDeliveryControllersViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Validate();
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageDeliveryControllers_DisplayName; }
        }

        public DeliveryControllersViewModel DeliveryControllersViewModel { get; private set; }

        public override void OnShow()
        {
        }

        protected void Validate()
        {
            // Valid only with one or more controllers. HasAllData mirrors IsValid, and the reason
            // is cleared to null when the page is valid.
            this.IsValid = this.DeliveryControllersViewModel.DeliveryControllers.Count > 0;
            this.HasAllData = this.IsValid;
            this.InvalidReason = this.IsValid ? null : Resources.WizardPageDeliveryControllers_Enter_a_valid_delivery_controller;
        }
    }
}
