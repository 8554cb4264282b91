/*
 * Base for wizard pages built around one ConfigureXmlServiceFarmViewModel: each property change on
 * that child reruns Validate, which sets HasAllData through the overridable GetHasAllData and sets
 * IsValid and InvalidReason from the child. Derived pages extend GetHasAllData and call Validate
 * when their own inputs change.
 */
namespace Obrotro.DeliveryServices.Admin.Wing.Common.ViewModels
{
    using System.ComponentModel;

    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
    using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;

    public abstract class FarmsViewModelBase : WizardPageViewModelBase
    {
        private readonly ConfigureXmlServiceFarmViewModel xmlServiceViewModel = new ConfigureXmlServiceFarmViewModel();

        protected FarmsViewModelBase()
        {
            // Handles every property name, so any change in the child, relevant or not, triggers a
            // full revalidation.
            this.xmlServiceViewModel.PropertyChanged += this.XmlServiceViewModelPropertyChanged;

            // Validate calls the virtual GetHasAllData while derived constructor bodies have not
            // yet run; only their field initialisers have.
            this.Validate();
        }

        public ConfigureXmlServiceFarmViewModel XmlServiceViewModel
        {
            get { return this.xmlServiceViewModel; }
        }

        public override string DisplayName
        {
            get
            {
                return Resources.FarmsViewModel_DisplayName;
            }
        }

        public override void OnShow()
        {
        }

        protected void Validate()
        {
            this.HasAllData = this.GetHasAllData();
            this.IsValid = this.GetIsValid();
        }

        private bool GetIsValid()
        {
            bool isValid = this.xmlServiceViewModel.IsValid;
            if (isValid)
            {
                // A valid child clears any earlier reason so it is not shown once the problem is
                // gone.
                this.InvalidReason = null;
            }
            else
            {
                this.InvalidReason = this.xmlServiceViewModel.InvalidReason;
            }
            return isValid;
        }

        protected virtual bool GetHasAllData()
        {
            return this.xmlServiceViewModel.HasAllData;
        }

        private void XmlServiceViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Validate();
        }
    }
}
