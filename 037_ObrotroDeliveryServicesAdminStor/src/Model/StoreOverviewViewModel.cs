/*
 * Supplies the text and key/value summary shown for a store in an overview panel. Setting
 * StoreViewModel copies its friendly name and URL (or empty strings when null), rebuilds
 * SummaryContent from a URL row plus any extension rows, then raises its own change.
 * SetExtensionSummaryItems only stores its rows; they appear after the next StoreViewModel
 * assignment, so they must be supplied first. Property changes go through RaisePropertyChanged,
 * which raises nothing when there are no subscribers.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    using CreateStore.ViewModels;
    using Presentation.Controls;
    using Presentation.Utils;
    using Properties;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using Utils.Logging;

    public class StoreOverviewViewModel : INotifyPropertyChanged
    {
        private string storeCreationSuggestionText;
        private IStoreViewModel storeViewModel;
        private string friendlyName;
        private string url;

        public event PropertyChangedEventHandler PropertyChanged;

        public StoreOverviewViewModel()
        {
            // ExtensionSummaryItems starts as an empty list, so SetSummaryContent shows only the
            // URL row until extensions are provided.
            this.SummaryContent = new KeyValueListViewModel();
            this.ExtensionSummaryItems = new List<KeyValueListItem>();
        }

        public string StoreCreationSuggestionText
        {
            get
            {
                return this.storeCreationSuggestionText;
            }

            set
            {
                if (this.storeCreationSuggestionText != value)
                {
                    this.storeCreationSuggestionText = value;
                    this.RaisePropertyChanged("StoreCreationSuggestionText");
                }
            }
        }

        public bool CanCreateStore
        {
            // Write-only switch: true shows the create-store suggestion text and false the
            // authentication-service text. The change is notified through
            // StoreCreationSuggestionText.
            set { this.StoreCreationSuggestionText = value ? Resources.StoreOverviewControl_Create_store_service : Resources.StoreOverviewControl_Create_authentication_Service; }
        }

        public IStoreViewModel StoreViewModel
        {
            get { return this.storeViewModel; }
            set
            {
                // There is no equality check here, so assigning the same view model again still
                // rebuilds the summary and raises StoreViewModel.
                this.storeViewModel = value;

                this.FriendlyName = this.storeViewModel != null ? this.storeViewModel.FriendlyName : string.Empty;
                // Url must be set before SetSummaryContent, which reads this.Url for the URL row.
                this.Url = this.storeViewModel != null ? this.storeViewModel.Url : string.Empty;
                this.SetSummaryContent();


                this.RaisePropertyChanged("StoreViewModel");
            }
        }

        public void SetExtensionSummaryItems(IList<KeyValueListItem> summaryItems)
        {
            this.ExtensionSummaryItems = summaryItems;
        }

        private void SetSummaryContent()
        {
            var storeOverviewUrlItem = new KeyValueListItem(Resources.StorePropertiesControl_URL, this.Url, isSelectable: true);

            var providedBaseList = new List<KeyValueListItem>
            {
                storeOverviewUrlItem
            };

            var providedExtensionList = new List<KeyValueListItem>();

            if (this.ExtensionSummaryItems != null && this.ExtensionSummaryItems.Count > 0)
            {
                // Each extension row is copied with its key, value and selectable flag, plus the
                // URL row's Id and true. The copies are then passed to
                // OrderedListHelper.AggregateLists along with the base list.
                providedExtensionList.AddRange(this.ExtensionSummaryItems.Select(summaryItem => new KeyValueListItem(
                    summaryItem.Key,
                    summaryItem.Value,
                    summaryItem.IsSelectable,
                    storeOverviewUrlItem.Id,
                    true)));
            }

            IList<KeyValueListItem> aggregatedList = OrderedListHelper.AggregateLists(providedBaseList, providedExtensionList);

            // When aggregation gives null or no items, the previous SummaryContent is kept rather
            // than cleared.
            if (aggregatedList != null && aggregatedList.Count > 0)
            {
                this.SummaryContent.Clear();
                // Clear runs first, so rows never accumulate across rebuilds. Values are rendered
                // semi-bold.
                this.SummaryContent.ValueFontWeight = FontWeights.SemiBold;
                foreach (KeyValueListItem item in aggregatedList)
                {
                    this.SummaryContent.AddItem(item);
                }
            }
        }

        public KeyValueListViewModel SummaryContent { get; set; }

        private IList<KeyValueListItem> ExtensionSummaryItems { get; set; }

        public string FriendlyName
        {
            get { return this.friendlyName; }
            private set
            {
                if (this.friendlyName != value)
                {
                    this.friendlyName = value;
                    this.RaisePropertyChanged("FriendlyName");
                }
            }
        }

        public string Url
        {
            get { return this.url; }
            set
            {
                if (this.url != value)
                {
                    this.url = value;
                    this.RaisePropertyChanged("Url");
                }
            }
        }

        private void RaisePropertyChanged([System.ComponentModel.Localizable(false)] string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
