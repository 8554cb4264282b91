/*
 * Base for the wizard's review page, which holds the summary groups to show and sets the page's
 * navigation flags.
 */
using System.Collections.ObjectModel;

using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    public abstract class ReviewSettingsViewModelBase : WizardPageViewModelBase
    {
        private readonly ObservableCollection<SummaryGroupViewModel> summaryGroups =
                                new ObservableCollection<SummaryGroupViewModel>();

        protected ReviewSettingsViewModelBase()
        {
            // With these flags the command classes show Back and Create and hide Next and Finish,
            // and Back, Cancel and Create are all enabled.
            this.IsValid = true;
            this.CanCancel = true;
            this.CanFinish = false;
            this.CanGoBack = true;
            this.HasAllData = true;
            this.IsValid = true;
            this.ShowBack = true;
            this.CanCreate = true;
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageReview_DefaultDisplayName; }
        }

        public ObservableCollection<SummaryGroupViewModel> SummaryGroups
        {
            get { return this.summaryGroups; }
        }

        /// <summary>
        /// Nothing is reloaded when the page is shown.
        /// </summary>
        public override void OnShow()
        {
        }
    }
}
