namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.ViewModels
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

    /// <summary>
    /// The aggregating review settings view model.
    /// </summary>
    public class AggregatingReviewSettingsViewModel : ReviewSettingsViewModelBase
    {
        /// <summary>
        /// The view models.
        /// </summary>
        private readonly List<ReviewSettingsViewModelBase> viewModels = new List<ReviewSettingsViewModelBase>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregatingReviewSettingsViewModel"/> class.
        /// </summary>
        public AggregatingReviewSettingsViewModel()
        {
            this.IsValid = true;
            this.CanCancel = true;
            this.CanFinish = false;
            this.CanGoBack = true;
            this.HasAllData = true;
            this.IsValid = true;
            this.ShowBack = true;
            this.CanCreate = true;
        }

        /// <summary>
        /// The add model.
        /// </summary>
        /// <param name="viewModel">
        /// The view model.
        /// </param>
        public void AddModel(ReviewSettingsViewModelBase viewModel)
        {
            if (viewModel != null)
            {
                this.viewModels.Add(viewModel);
            }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public int Count
        {
            get
            {
                return this.viewModels.Count;
            }
        }

        /// <summary>
        /// The on show.
        /// </summary>
        public override void OnShow()
        {
            // Cleared on every show so that re-entering the page does not duplicate groups. Each
            // child's OnShow runs before its groups are read.
            this.SummaryGroups.Clear();
            foreach (ReviewSettingsViewModelBase viewModel in this.viewModels)
            {
                viewModel.OnShow();

                // Groups appear in the order the models were added, and within each model in that
                // model's own order.
                foreach (SummaryGroupViewModel vm in viewModel.SummaryGroups)
                {
                    this.SummaryGroups.Add(vm);
                }
            }
        }
    }
}
