/*
 * A placeholder wizard page that shows only the display name given to its constructor. It marks
 * itself valid and complete, so Next, Create and Finish pass their CanExecute checks.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    public sealed class WizardPageDummyViewModel : WizardPageViewModelBase
    {
        #region Fields
        private readonly string displayName;
        #endregion

        #region Constructors

        public WizardPageDummyViewModel(string displayName)
        {
            // The name is fixed at construction, so DisplayName never changes.
            this.displayName = displayName;
            this.IsValid = true;
            this.HasAllData = true;
        }

        #endregion

        #region Public Properties

        public override string DisplayName
        {
            get
            {
                return this.displayName;
            }
        }

        #endregion

        #region Methods

        public override void OnShow()
        {
            // nothing to do here.
        }

        #endregion
    }
}
