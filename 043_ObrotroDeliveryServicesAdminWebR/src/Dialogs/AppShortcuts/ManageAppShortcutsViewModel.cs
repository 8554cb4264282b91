/*
 * Backs the dialog that manages a web receiver site's app shortcut trusted URLs, plus a link that
 * opens the site's app shortcuts page. SetWebReceiver loads the view URL and the trusted URLs
 * through IWebReceiversBL, running on the Dispatcher when one is set. The add, edit and remove
 * commands change Items through IAddEditRemoveListViewModel. Every change to Items runs
 * OnCollectionChanged, which marks the list dirty, enables app links for a non-empty list and
 * flags any http URL. Saving writes the list back, or removes the stored URLs when the list is
 * empty.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Properties;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Diagnostics;
using System.Windows.Threading;


namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.AppShortcuts
{
    public class ManageAppShortcutsViewModel : DialogViewModelBase, IAddEditRemoveListViewModel<string>
    {
        /// <summary>
        /// Readonly, so the CollectionChanged subscription made in the constructor stays attached
        /// for the lifetime of the view model.
        /// </summary>
        private readonly ObservableCollection<string> trustedUrls = new ObservableCollection<string>();

        private string selectedItem;
        private bool shouldDisplayWarning;
        private bool shouldEnableAppLinks;

        public ManageAppShortcutsViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // The business layer comes from IoC.Resolve; every load and save below goes through
            // it.
            WebReceiversBL = IoC.Resolve<IWebReceiversBL>();

            Title = Resources.WebReceiver_AppShortcutsDialog_Title;
            WindowTitle = Resources.WebReceiver_AppShortcutsDialog_WindowTitle;
            Description = Resources.WebReceiver_AppShortcutsDialog_Description;

            Items.CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display warning telling user to use secure url (https)
        /// </summary>
        public bool ShouldDisplayWarning
        {
            get
            {
                return shouldDisplayWarning;
            }

            set
            {
                if (shouldDisplayWarning != value)
                {
                    shouldDisplayWarning = value;
                    InvokePropertyChanged("ShouldDisplayWarning");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether app shortcuts are enabled for selection
        /// </summary>
        public bool ShouldEnableAppLinks
        {
            get
            {
                return shouldEnableAppLinks;
            }

            set
            {
                if (shouldEnableAppLinks != value)
                {
                    shouldEnableAppLinks = value;
                    InvokePropertyChanged("ShouldEnableAppLinks");
                }
            }
        }

        #region IAddEditRemoveListViewModel<string> implementation

        /// <summary>
        /// Gets or sets the currently selected item
        /// </summary>
        public string SelectedItem
        {
            get
            {
                return selectedItem;
            }

            set
            {
                if (selectedItem != value)
                {
                    selectedItem = value;
                    InvokePropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// An empty string counts as no selection, the same as null.
        /// </summary>
        public bool HasSelectedItem
        {
            get
            {
                return !string.IsNullOrEmpty(SelectedItem);
            }
        }

        public ObservableCollection<string> Items
        {
            get
            {
                return trustedUrls;
            }
        }

        /// <summary>
        /// Each read builds a new command bound to this view model, so every binding evaluation
        /// gets a fresh instance.
        /// </summary>
        public ICommand AddTrustedUrl
        {
            get
            {
                return new AddTrustedUrlCommand(this);
            }
        }

        public ICommand EditTrustedUrl
        {
            get
            {
                return new EditTrustedUrlCommand(this);
            }
        }

        public ICommand RemoveTrustedUrl
        {
            get
            {
                return new RemoveCommand<string>(this);
            }
        }
        #endregion

        #region NavigateToUrl

        /// <summary>
        /// Stays null until AppShortcutsViewUrl gets a non-empty value, so the link has no command
        /// before a site is loaded.
        /// </summary>
        private ICommand navigateToUrlCommand;

        public ICommand NavigateToUrlCommand
        {
            get
            {
                return navigateToUrlCommand;
            }

            private set
            {
                if (navigateToUrlCommand != value)
                {
                    navigateToUrlCommand = value;
                    InvokePropertyChanged("NavigateToUrlCommand");
                }
            }
        }

        private string appShortcutsViewUrl;

        #endregion

        #region Implementation

        /// <summary>
        /// Assigned by the dialog code-behind; when it is null, SetWebReceiver and CloseDialog run
        /// directly on the calling thread.
        /// </summary>
        internal Dispatcher Dispatcher { get; set; }

        private SiteSummary ReceiverSiteSummary { get; set; }

        private string AppShortcutsViewUrl
        {
            get
            {
                return appShortcutsViewUrl;
            }

            set
            {
                appShortcutsViewUrl = value;

                if (!string.IsNullOrEmpty(appShortcutsViewUrl))
                {
                    // The lambda reads AppShortcutsViewUrl when it runs, not when it is created,
                    // so it opens the latest value; a null or empty assignment keeps the previous
                    // command.
                    NavigateToUrlCommand = new DelegateCommand<object>(_ => { NavigateToUrl(AppShortcutsViewUrl); });
                }
            }
        }

        private IWebReceiversBL WebReceiversBL { get; set; }

        // defines whether the user has added any new urls     
        // in which case NavigateToUrl needs to prompt a savechanges first
        private bool IsWebsitesListDirty { get; set; }

        /// <summary>
        /// With a Dispatcher, Invoke runs the load synchronously on its thread, so the bound Items
        /// is filled there and the caller waits until loading ends.
        /// </summary>
        public void SetWebReceiver(SiteSummary receiver)
        {
            Action action = () => SetWebReceiverImpl(receiver);

            if (Dispatcher != null)
            {
                Dispatcher.Invoke(action);
            }
            else
            {
                SetWebReceiverImpl(receiver);
            }
        }

        /// <summary>
        /// ReceiverSiteSummary must already have been set by SetWebReceiver. A non-empty list is
        /// written as the site's trusted URLs; an empty list removes them instead.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            if (this.Items != null && this.Items.Count > 0)
            {
                WebReceiversBL.SetAppShortcutsTrustedUrls(ReceiverSiteSummary.IISSiteDetails, Items.ToList(), false);
            }
            else
            {
                WebReceiversBL.RemoveAppShortcutsTrustedUrls(ReceiverSiteSummary.IISSiteDetails, null);
            }
        }

        #region Event handlers

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShouldDisplayWarning = false;
            IsWebsitesListDirty = true;

            if (Items == null || Items.Count <= 0)
            {
                Logger.TraceInfo("OnCollectionChanged: Newitems list is (null)");
                ShouldEnableAppLinks = false;
                return;
            }
            else
            {
                ShouldEnableAppLinks = true;
            }

            foreach (string url in Items)
            {
                Logger.TraceInfo("Item: {0}", url);
            }

            // Determine whether the current item list contains any http urls
            Uri httpUrl =
                    Items.Select(newUrl => new Uri(newUrl)).FirstOrDefault(x => x.Scheme == Uri.UriSchemeHttp);

            if (httpUrl != null)
            {
                ShouldDisplayWarning = true;
            }

            Logger.TraceInfo("OnCollectionChanged: HttpUrl is '{0}' and ShouldDisplayWarning is '{1}'", httpUrl, ShouldDisplayWarning);
        }

        /// <summary>
        /// An empty list shows a warning and opens nothing. If there are unsaved changes the user
        /// is prompted. OK clears the dirty flag and runs OkCommand before the page opens. Cancel
        /// skips that step, and the page still opens.
        /// </summary>
        private void NavigateToUrl(string urlTarget)
        {
            // if there no urls to be opened
            if (Items.Count <= 0)
            {
                MessageBoxProvider.ShowWarning(Resources.WebReceiver_AppShortcutsDialog_SpecifyWebSite);
                return;
            }

            if (IsWebsitesListDirty)
            {
                const CustomMessageBoxButton buttons = CustomMessageBoxButton.OkCancel;
                const CustomMessageBoxIcon icon = CustomMessageBoxIcon.Warning;

                CustomMessageBoxResult choice = MessageBoxProvider.Show(Resources.WebReceiver_AppShortcutsDialog_SavePrompt_Message,
                                                        Resources.WebReceiver_AppShortcutsDialog_SavePrompt_WindowTitle,
                                                        buttons,
                                                        Resources.WebReceiver_AppShortcutsDialog_SavePrompt_OkText,
                                                        icon);

                if (choice == CustomMessageBoxResult.Ok)
                {
                    IsWebsitesListDirty = false;

                    // close the dialog, which saves the changes
                    CloseDialog();
                }
            }

            Logger.TraceInfo("NavigateToUrl: Target is : '{0}'", urlTarget);

            try
            {
                // Launch failures are only logged, with the target URL, and are not shown to the
                // user.
                var sInfo = new ProcessStartInfo(urlTarget);
                Process.Start(sInfo);
            }
            catch (Exception e)
            {
                Logger.LogException(e, string.Format(Resources.WebReceiver_AppShortcutsDialog_UrlLaunchError, urlTarget));
            }
        }

        /// <summary>
        /// The loaded URLs are appended to whatever Items already holds; Items is not cleared
        /// first.
        /// </summary>
        private void SetWebReceiverImpl(SiteSummary receiver)
        {
            ReceiverSiteSummary = receiver;
            // Assigning a non-empty view URL also creates NavigateToUrlCommand.
            AppShortcutsViewUrl = WebReceiversBL.GetAppShortcutsViewUrl(ReceiverSiteSummary.IISSiteDetails);
            var trustedUrlsCollection = WebReceiversBL.GetAppShortcutsTrustedUrls(ReceiverSiteSummary.IISSiteDetails);

            if (trustedUrlsCollection != null && trustedUrlsCollection.Count > 0)
            {
                foreach (string url in trustedUrlsCollection)
                {
                    Items.Add(url);
                }
            }

            // Each Add above fired OnCollectionChanged and set the dirty flag; resetting it stops
            // freshly loaded data from triggering the save prompt.
            IsWebsitesListDirty = false;
        }

        /// <summary>
        /// Closes the containing dialog
        /// </summary>
        private void CloseDialog()
        {
            // Invoke is synchronous, so NavigateToUrl goes on to launch the page only after
            // OkCommand has run.
            if (Dispatcher != null)
            {
                Action action = CloseDialogImpl;
                Dispatcher.Invoke(action);
            }
            else
            {
                CloseDialogImpl();
            }
        }

        private void CloseDialogImpl()
        {
            OkCommand.Execute(null);
        }
        #endregion

        #endregion
    }
}
