/*
 * Lets the user choose which store a web receiver site uses: one of the stores reported by
 * IWebReceiversBL, or a synthetic remote store entry with a URL the user types. Choosing a store
 * copies its URL into SelectedStoreUrl and makes the URL editable only for the remote entry.
 * SetWebReceiver preselects the store that matches the site's current URL, or puts that URL into
 * the remote entry. ValidateInternal checks SelectedStoreUrl with UrlValidator, and saving sends
 * it to UpdateStoreUrl for the site.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Properties;
using Microsoft.Practices.Unity;
using System.Windows;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.ChangeStore
{
    public class ChangeStoreViewModel : DialogViewModelBase
    {
        private string selectedStoreUrl;
        private SiteSummary receiverSiteSummary;
        private SiteSummary selectedStore;
        private bool isUrlEditable;

        //for blend and tests
        public ChangeStoreViewModel()
            : base(new MessageBoxProvider())
        {
        }

        public ChangeStoreViewModel(IWebReceiversBL webReceiversBL, IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            WebReceiversBL = webReceiversBL;

            // A null result becomes an empty list, so AvailableStores always holds at least the
            // remote entry, which is added last.
            var allStores = WebReceiversBL.GetStores() ?? new List<SiteSummary>();

            //adding this for select remote store option
            allStores.Add(GetRemoteStoreSummaryItem());

            AvailableStores = new ObservableCollection<SiteSummary>(allStores);

            foreach (var store in AvailableStores)
            {
                Logger.TraceInfo("Store Detail: [Name: {0}] [Url: {1}]", store.StoreFriendlyName, store.StoreUrl);
            }
            // Going through the SelectedStore setter also fills SelectedStoreUrl and
            // IsUrlEditable.
            if (AvailableStores.Count > 0)
                SelectedStore = AvailableStores[0];

            IsValid = true;

            Title = Resources.ChangeStoreViewModel_Change_Store;
            WindowTitle = Resources.ChangeStoreViewModel_Change_Store;
            Description = Resources.ChangeStoreViewModel_Assistive_Text;
        }


        /// <summary>
        /// Constant, so the view's website path element stays hidden in this dialog.
        /// </summary>
        public Visibility WebsitePathVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        public SiteSummary SelectedStore
        {
            get
            {
                return selectedStore;
            }
            set
            {
                // Picking the same store again is skipped only when a URL is already filled in;
                // with a null or empty URL the setter runs again and reapplies the store's URL. A
                // null value throws at the trace call below.
                if (selectedStore == value && !string.IsNullOrEmpty(selectedStoreUrl))
                    return;

                selectedStore = value;
                Logger.TraceInfo("Store selection changed: [Name: {0}] [Url: {1}]", selectedStore.StoreFriendlyName, selectedStore.StoreUrl);
                InvokePropertyChanged("SelectedStore");
                // Picking a store overwrites any typed URL with the store's own URL; for the
                // remote entry that URL is empty unless SetWebReceiver filled it in.
                SelectedStoreUrl = selectedStore.StoreUrl;
                IsUrlEditable = selectedStore.IsRemoteStore;
            }
        }

        public string SelectedStoreUrl
        {
            get
            {
                return selectedStoreUrl;
            }

            set
            {
                // The comparison happens before trimming, so setting " x " when "x" is stored
                // saves "x" again and still raises a change.
                if (selectedStoreUrl == value)
                    return;

                selectedStoreUrl = value != null ? value.Trim() : null;
                InvokePropertyChanged("SelectedStoreUrl");
            }
        }

        public bool IsUrlEditable
        {
            get
            {
                return isUrlEditable;
            }

            set
            {
                if (isUrlEditable == value)
                    return;

                isUrlEditable = value;
                InvokePropertyChanged("IsUrlEditable");
            }
        }
        public ObservableCollection<SiteSummary> AvailableStores { get; set; }

        [Dependency]
        protected IWebReceiversBL WebReceiversBL { get; set; }

        public void SetWebReceiver(SiteSummary receiver)
        {
            receiverSiteSummary = receiver;
            // string.Equals is an ordinal, case-sensitive match, and receiver.StoreUrl must not be
            // null.
            var store = AvailableStores.FirstOrDefault(s => receiver.StoreUrl.Equals(s.StoreUrl));
            if (store != null)
            {
                SelectedStore = store;
                return;
            }

            // if user is using a custom store url
            // assign entered url to the "Select remote store option"
            var remoteStore = AvailableStores.FirstOrDefault(s => s.IsRemoteStore);
            if (remoteStore != null)
            {
                // This changes the SiteSummary instance held in AvailableStores, so the remote
                // entry itself now carries the site's custom URL.
                remoteStore.StoreUrl = receiver.StoreUrl;
            }

            // Selecting the remote entry also makes the URL editable, because IsRemoteStore is
            // true.
            SelectedStore = remoteStore;
        }

        /// <summary>
        /// receiverSiteSummary is set only in SetWebReceiver, so that method must run before
        /// saving.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("ChangeStoreViewModel.SaveChanges");
            WebReceiversBL.UpdateStoreUrl(receiverSiteSummary, SelectedStoreUrl);
        }

        protected override void ValidateInternal()
        {
            // Unlike the trusted URL dialog, no initial URL or list of URLs is given to the
            // validator. InvalidReason is assigned on every run, valid results included.
            UrlValidationResult result = new UrlValidator().Validate(SelectedStoreUrl);

            // this is now a valid url
            IsValid = (result == UrlValidationResult.Valid);

            // Show invalid reason if not valid
            InvalidReason = result.InvalidReason;
        }

        /// <summary>
        /// Built fresh for each view model, with an empty URL; IsRemoteStore is the flag
        /// SetWebReceiver and the SelectedStore setter use to recognise it.
        /// </summary>
        private SiteSummary GetRemoteStoreSummaryItem()
        {
            return new SiteSummary
            {
                StoreFriendlyName = Properties.Resources.CreateSiteWizard_StoreUrl_Select_Remote_Store,
                StoreUrl = string.Empty,
                IsRemoteStore = true
            };
        }
    }
}
