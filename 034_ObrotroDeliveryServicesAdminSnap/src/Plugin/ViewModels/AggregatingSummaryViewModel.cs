/*
 * Merges several wizard summary view models into one summary page. Models are collected through
 * AddModel, and Count lets the caller decide whether a page is needed at all. On OnShow, each
 * model's own OnShow runs in the order the models were added, and then its groups and bullet items
 * are appended to this model's lists. The first non-empty Title, Description, FriendlyName and Url
 * found are kept. Bullet items are finally reordered through OrderedListHelper.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.ViewModels
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Presentation.Utils;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    /// <summary>
    /// The aggregating summary view model.
    /// </summary>
    public class AggregatingSummaryViewModel : SummaryViewModelBase
    {
        /// <summary>
        /// The view models.
        /// </summary>
        private readonly List<SummaryViewModelBase> viewModels = new List<SummaryViewModelBase>();

        /// <summary>
        /// The add model.
        /// </summary>
        /// <param name="viewModel">
        /// The view model.
        /// </param>
        public void AddModel(SummaryViewModelBase viewModel)
        {
            // Null models are dropped, so Count reflects only models that OnShow will iterate.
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
            // Clearing first keeps a second OnShow call from appending the same groups and items
            // again.
            this.SummaryGroups.Clear();
            this.BulletItems.Clear();

            Logger.TraceInfo("Aggregating Summary OnShow called.");
            foreach (SummaryViewModelBase viewModel in this.viewModels)
            {
                // Each child's OnShow runs before its collections are read, so items it builds on
                // show are included.
                viewModel.OnShow();

                Logger.TraceInfo("View Model: Bullet Items Count: {0} HasBulletItems is set to {1}", viewModel.BulletItems.Count, viewModel.HasBulletItems);
                Logger.TraceInfo("View Model: Summary Groups Count: {0} HasSummaryGroup is set to {1}", viewModel.SummaryGroups.Count, viewModel.HasSummaryGroups);

                // Groups keep the order of the models and of each model's own list; unlike bullet
                // items, they are not reordered.
                foreach (SummaryGroupViewModel vm in viewModel.SummaryGroups)
                {
                    this.SummaryGroups.Add(vm);
                }

                foreach (BulletItemViewModel vm in viewModel.BulletItems)
                {
                    this.BulletItems.Add(vm);
                }

                // This only fills an empty field, so with model A (Title "X") followed by model B
                // (Title "Y"), the title stays "X".
                if (string.IsNullOrEmpty(this.Title) && !string.IsNullOrEmpty(viewModel.Title))
                {
                    this.Title = viewModel.Title;
                }

                if (string.IsNullOrEmpty(this.Description) && !string.IsNullOrEmpty(viewModel.Description))
                {
                    this.Description = viewModel.Description;
                }

                if (string.IsNullOrEmpty(this.FriendlyName) && !string.IsNullOrEmpty(viewModel.FriendlyName))
                {
                    this.FriendlyName = viewModel.FriendlyName;
                }

                if (string.IsNullOrEmpty(this.Url) && !string.IsNullOrEmpty(viewModel.Url))
                {
                    this.Url = viewModel.Url;
                }
            }

            Logger.TraceInfo("Aggregating View Model: Bullet Items Count: {0} HasBulletItems is set to {1} HasAllData: {2}", this.BulletItems.Count, this.HasBulletItems, this.HasAllData);
            if (this.HasBulletItems)
            {
                // Bullets gathered from all models are reordered by OrderedListHelper, then copied
                // back into the existing BulletItems collection after it is cleared.
                List<BulletItemViewModel> orderedItems = OrderedListHelper.OrderList<BulletItemViewModel>(this.BulletItems);

                this.BulletItems.Clear();
                foreach (BulletItemViewModel vm in orderedItems)
                {
                    this.BulletItems.Add(vm);
                    Logger.TraceInfo("BulletItem: {0}", vm.ToString());
                }
            }

            Logger.TraceInfo("Aggeregating View Model: Summary Groups Count: {0} HasSummaryGroup is set to {1} HasAllData: {2}", this.SummaryGroups.Count, this.HasSummaryGroups, this.HasAllData);
        }
    }
}
