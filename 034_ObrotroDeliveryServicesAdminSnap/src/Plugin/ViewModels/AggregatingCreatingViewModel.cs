namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.ViewModels
{
    using System;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    /// <summary>
    /// The aggregating creating view model.
    /// </summary>
    public class AggregatingCreatingViewModel : CreatingViewModel
    {
        /// <summary>
        /// The view models.
        /// </summary>
        private readonly List<CreatingViewModel> viewModels = new List<CreatingViewModel>();

        /// <summary>
        /// The current view model.
        /// </summary>
        private int currentViewModel;

        /// <summary>
        /// The add model.
        /// </summary>
        /// <param name="viewModel">
        /// The view model.
        /// </param>
        public void AddModel(CreatingViewModel viewModel)
        {
            if (viewModel != null)
            {
                Logger.TraceInfo("Progress Text from Model: {0}", viewModel.ProgressText);
                Logger.TraceInfo("View Model Type: {0}", viewModel.GetType().ToString());

                this.viewModels.Add(viewModel);

                // Each added model overwrites ProgressText, so the last model added decides the
                // displayed text. An empty text falls back to DefProgressText.
                this.ProgressText = string.IsNullOrEmpty(viewModel.ProgressText) ? DefProgressText : viewModel.ProgressText;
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
            // Restarts the chain from the first model each time the page is shown. This assumes at
            // least one model was added, since an empty list throws on indexing.
            this.currentViewModel = 0;
            this.InvokeViewModelOnShow();
        }

        /// <summary>
        /// The invoke view model on show.
        /// </summary>
        private void InvokeViewModelOnShow()
        {
            CreatingViewModel viewModel = this.viewModels[this.currentViewModel];
            // Handlers are attached only to the model currently running, so events from the other
            // models are not observed.
            viewModel.Completed += this.OnViewModelCompleted;
            viewModel.Errored += this.OnViewModelErrored;
            viewModel.OnShow();
        }

        /// <summary>
        /// The on view model completed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private void OnViewModelCompleted(object sender, EventArgs args)
        {
            // Post-increment: the model that just finished is detached, and currentViewModel then
            // points at the next model to run. With 3 models, completing index 2 makes the index 3
            // and raises Completed.
            CreatingViewModel viewModel = this.viewModels[this.currentViewModel++];
            viewModel.Completed -= this.OnViewModelCompleted;
            viewModel.Errored -= this.OnViewModelErrored;

            if (this.currentViewModel >= this.viewModels.Count)
            {
                this.RaiseCompleted();
                return;
            }

            this.InvokeViewModelOnShow();
        }

        /// <summary>
        /// The on view model errored.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private void OnViewModelErrored(object sender, WizardErrorEventArgs args)
        {
            CreatingViewModel vm = this.viewModels[this.currentViewModel];
            vm.Completed -= this.OnViewModelCompleted;
            vm.Errored -= this.OnViewModelErrored;

            // Pre-decrement skips the model that errored and rolls back only the models that
            // already completed, newest first. If index 2 errors, 1 and then 0 are rolled back.
            // The failing model's handlers are detached above.
            while (--this.currentViewModel >= 0)
            {
                vm = this.viewModels[this.currentViewModel];
                vm.RollBack();
            }

            // Raised only after every rollback has returned; an exception from RollBack prevents
            // the error from being raised.
            this.RaiseError(args);
        }
    }
}
