namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Text.RegularExpressions;

    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    /// <summary>
    /// The store url view model object.
    /// </summary>
    public class StoreUrlViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Contains the service location information.
        /// </summary>
        private readonly ServiceLocationViewModel serviceLocationViewModel;

        /// <summary>
        /// Contains the list of selected store site.
        /// </summary>
        private SiteSummary selectedStore;

        /// <summary>
        /// Contains the selected store url.
        /// </summary>
        private string selectedStoreUrl;

        /// <summary>
        /// Indicates whether the store url is editable.
        /// </summary>
        private bool isUrlEditable;

        /// <summary>
        /// Indicates the website path information.
        /// </summary>
        private string websitePath; // virtual folder

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreUrlViewModel"/> class.
        /// </summary>
        /// <param name="storesSummary">A list containing the summary of web receiver sites.</param>
        /// <param name="serviceLocationViewModel">Contains the service location information.</param>
        /// <param name="operationMode">The operation mode Web/Standalone/RemoteStore.</param>
        public StoreUrlViewModel(
            List<SiteSummary> storesSummary,
            ServiceLocationViewModel serviceLocationViewModel,
            OperationMode operationMode)
        {
            // Only this constructor fills AvailableStores and picks a default store; the other
            // leaves both null.
            if (storesSummary == null)
            {
                throw new ArgumentNullException("storesSummary");
            }

            if (serviceLocationViewModel == null)
            {
                throw new ArgumentNullException("serviceLocationViewModel");
            }

            websitePath = string.Empty;
            SuggestedReceiverVirtualPath = string.Empty;
            ReceiverServiceName = string.Empty;

            this.serviceLocationViewModel = serviceLocationViewModel;
            OperationMode = operationMode;

            // Items are stored as object so a Separator can sit among the site summaries.
            AvailableStores = new ObservableCollection<object>(storesSummary.OfType<object>());

            // Only the first remote store gets a separator, inserted before it, so it and the
            // remote entries after it appear grouped below the line. Example: stores [A, B, R1,
            // R2] become [A, B, Separator, R1, R2].
            var remoteSite =
                storesSummary.FirstOrDefault(
                    siteSummary => siteSummary.IsRemoteStore);

            if (remoteSite != null)
            {
                Logger.TraceInfo("Remote Store found. Adding a seperator");
                var remoteSiteIndex = storesSummary.IndexOf(remoteSite);
                Logger.TraceInfo("Remote store found at: {0}", remoteSiteIndex);
                // IndexOf finds the same instance found just above, so this is always true in
                // practice.
                if (remoteSiteIndex > -1)
                {
                    // Add a separator below the parent site
                    AvailableStores.Insert(remoteSiteIndex, new Separator());
                    // Then items that follow are the remote store sites 
                    // which will be grouped below this
                }
            }

            foreach (var siteSummary in AvailableStores.OfType<SiteSummary>())
            {
                Logger.TraceInfo("Store Detail: [Name: {0}] [Url: {1}]", siteSummary.StoreFriendlyName, siteSummary.StoreUrl);
            }

            // Setting the property rather than the field runs the setter, which fills the URL and
            // suggests a website path. Null when the list has no site summaries.
            SelectedStore = AvailableStores.OfType<SiteSummary>().FirstOrDefault();
            CanCreate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreUrlViewModel"/> class.
        /// </summary>
        /// <param name="serviceLocationViewModel">Contains the service location information.</param>
        public StoreUrlViewModel(ServiceLocationViewModel serviceLocationViewModel)
        {
            // This constructor leaves SelectedStore and AvailableStores unset;
            // UpdateReceiverVirtualPathAndServiceName then falls back to the default remote store
            // name.
            websitePath = string.Empty;

            SuggestedReceiverVirtualPath = string.Empty;
            ReceiverServiceName = string.Empty;

            this.serviceLocationViewModel = serviceLocationViewModel;
            CanCreate = true;
        }

        /// <summary>
        /// Gets the display name of this view model.
        /// </summary>
        /// <value></value>
        public override string DisplayName
        {
            get
            {
                return Properties.Resources.WizardPageStoreService_DisplayName;
            }
        }

        /// <summary>
        /// Gets or sets the operation mode.
        /// </summary>
        /// <value>The operation mode.</value>
        public OperationMode OperationMode { get; set; }

        /// <summary>
        /// Gets or sets the list of available stores.
        /// </summary>
        /// <value>The available stores.</value>
        public ObservableCollection<object> AvailableStores { get; set; }

        /// <summary>
        /// Gets the website path visibility.
        /// </summary>
        /// <value>The website path visibility.</value>
        public Visibility WebsitePathVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets or sets the store url.
        /// </summary>
        /// <value>The store url.</value>
        public string SelectedStoreUrl
        {
            get
            {
                return selectedStoreUrl;
            }

            set
            {
                if (selectedStoreUrl == value)
                {
                    return;
                }

                // Make sure there are no leading or trailing space characters.
                selectedStoreUrl = value == null ? null : value.Trim();
                OnPropertyChanged("SelectedStoreUrl");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is url editable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is url editable; otherwise, <c>false</c>.
        /// </value>
        public bool IsUrlEditable
        {
            get
            {
                return isUrlEditable;
            }

            set
            {
                if (isUrlEditable == value)
                {
                    return;
                }

                isUrlEditable = value;
                OnPropertyChanged("IsUrlEditable");
            }
        }

        /// <summary>
        /// Gets or sets the selected store summary.
        /// </summary>
        /// <value>The selected store.</value>
        public SiteSummary SelectedStore
        {
            get
            {
                return selectedStore;
            }

            set
            {
                if (selectedStore == value)
                {
                    return;
                }

                // Null is not guarded; assigning null after a store was chosen throws on the log
                // call below.
                selectedStore = value;

                Logger.TraceInfo(
                    "Store selection changed: [Name: {0}] [Url: {1}]", selectedStore.StoreFriendlyName, selectedStore.StoreUrl);
                
                OnPropertyChanged("SelectedStore");

                // Set the url
                SelectedStoreUrl = selectedStore.StoreUrl;

                // Remote store URLs may be edited by the user and get a fixed base path; local
                // stores use a path built from their own name with the URL locked.
                if (selectedStore.IsRemoteStore)
                {
                    IsUrlEditable = true;
                    SetWebsitePath("RemoteStore");
                }
                else
                {
                    IsUrlEditable = false;
                    SetWebsitePath(selectedStore.StoreFriendlyName);
                }
            }
        }

        /// <summary>
        /// Sets the website path.
        /// </summary>
        /// <param name="storeFriendlyName">Name of the store friendly.</param>
        private void SetWebsitePath(string storeFriendlyName)
        {
            // Spaces are removed so the name fits the path rule [a-zA-Z0-9-_/]. Example: "Sales
            // Store" becomes "SalesStore" before the template is applied.
            var storeNoSpaces = storeFriendlyName.Replace(" ", string.Empty);

            websitePath = string.Format(Properties.Resources.SiteLocationViewModel_VirtualFolderTemplate_For_Override_StoreName, storeNoSpaces);

            try
            {
                // Replaces the template path with a free suggested path; if the search fails, the
                // unchecked template path stays.
                UpdateReceiverVirtualPathAndServiceName();
                websitePath = SuggestedReceiverVirtualPath;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning(
                    "Unexpected exception during the search of available virtual paths and service names. It is not garanteed that the suggested values are free", e);
            }

            OnPropertyChanged("WebsitePath");
        }

        /// <summary>
        /// Gets or sets the website path.
        /// </summary>
        /// <value>The website path.</value>
        public string WebsitePath // virtual folder
        {
            get
            {
                return websitePath;
            }

            set
            {
                if (websitePath == value)
                {
                    return;
                }

                websitePath = value == null ? null : value.Trim();
                OnPropertyChanged("WebsitePath");
            }
        }

        /// <summary>
        /// Gets the suggested receiver virtual path.
        /// </summary>
        /// <value>The suggested receiver virtual path.</value>
        public string SuggestedReceiverVirtualPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the receiver service.
        /// </summary>
        /// <value>The name of the receiver service.</value>
        public string ReceiverServiceName
        {
            get;
            private set;
        }

        /// <summary>
        /// Called when [show].
        /// </summary>
        public override void OnShow()
        {
        }
        
        /// <summary>
        /// Used to update the view model's validity
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            // Checks run in order and the last failing one sets InvalidReason, so the path-in-use
            // message can replace an earlier reason.
            var urlValidator = new UrlValidator();
            var urlValidationResult = urlValidator.Validate(SelectedStoreUrl);
            IsValid = urlValidationResult == UrlValidationResult.Valid;
            InvalidReason = urlValidationResult.InvalidReason;

            if (IsValid)
            {
                if (!IsWebsitePathValid())
                {
                    IsValid = false;
                    InvalidReason = Properties.Resources.StoreUrlViewModel_InvalidWebsitePath;
                }
            }

            // This check runs even when the URL or path was already invalid.
            try
            {
                var iisBL = IoC.Resolve<IiisBL>();
                var iisSiteDetails = new Utils.IIS.IISSiteDetails
                    {
                        Id = serviceLocationViewModel.SelectedIISSite.Id, 
                        VirtualPath = websitePath
                    };

                if (!iisBL.GetCanInstallServiceToSite(iisSiteDetails))
                {
                    IsValid = false;
                    InvalidReason = Properties.Resources.StoreUrlViewModel_WebSitePathInUse;
                }
            }
            catch (Exception e)
            {
                // On failure the path is treated as free, so validity depends only on the earlier
                // checks.
                Logger.TraceException(e, "Error while checking if the website path is free. Let's assume it is.");
            }

            // New suggestions are computed only for valid input, so invalid text never replaces
            // the last suggestion.
            if (IsValid)
            {
                try
                {
                    UpdateReceiverVirtualPathAndServiceName();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.TraceWarning(
                        "Unexpected exception during the search of available virtual paths and service names. It is not garanteed that the suggested values are free.", e);
                }
            }
        }

        /// <summary>
        /// Determines whether website path is valid.
        /// </summary>
        private bool IsWebsitePathValid()
        {
            // The path must be absolute and not just the root. Example: "/Obrotro/StoreWeb"
            // passes, "StoreWeb" and "/" fail.
            if (string.IsNullOrEmpty(WebsitePath) || WebsitePath == "/" || !WebsitePath.StartsWith("/"))
            {
                return false;
            }

            // A placeholder host turns the path into a full URL so the same validator used for
            // store URLs can check it.
            var path = "http://hostbase" + WebsitePath;

            var urlValidator = new UrlValidator();
            var urlValidationResult = urlValidator.Validate(path);
            if (urlValidationResult != UrlValidationResult.Valid)
            {
                return false;
            }

            var match = Regex.Match(
                WebsitePath, 
                @"^[a-zA-Z0-9-_/]+$", 
                RegexOptions.CultureInvariant);

            if (!match.Success)
            {
                return false;
            }

            // Skip(1) drops the leading "/" segment; any further "/" segment means an empty part
            // such as "//". Example: "/a//b" gives segments "a/", "/", "b" and fails.
            var segments = new Uri(path).Segments.Skip(1);

            return segments.All(x => !string.IsNullOrEmpty(x) && x != "/");
        }

        /// <summary>
        /// Updates the receiver virtual path and service name.
        /// </summary>
        private void UpdateReceiverVirtualPathAndServiceName()
        {
            var utilsBL = IoC.Resolve<IUtilitiesBL>();

            long hostID;
            string hostBaseUrl;
            utilsBL.GetBaseHostUri(out hostBaseUrl, out hostID);

            var storeName = SelectedStore != null && !string.IsNullOrEmpty(SelectedStore.StoreFriendlyName)
                                ? SelectedStore.StoreFriendlyName.Trim()
                                : Properties.Resources.StoreUrlViewModel_RemoteStoreName_Default;

            // The result still has a literal {0}, filled later with the free-name suffix. Example:
            // store "Sales" gives "Sales" plus the suffix resource plus "{0}".
            var serviceNameTemplate = string.Format(
                "{0}{1}{2}", 
                storeName, 
                Properties.Resources.SiteLocationViewModel_VirtualFolderTemplate_Suffix,
                "{0}");

            // Braces are removed from user text so they cannot act as extra format items; {0} is
            // then appended for the suffix.
            var virtualFolderTemplate = WebsitePath.Replace("{", string.Empty).Replace("}", string.Empty) + "{0}";

            string virtualPath;
            // Throws if the location view model is not a SiteLocationViewModel; both callers catch
            // and log this.
            string serviceName;
            (this.serviceLocationViewModel as SiteLocationViewModel).GetDerievedVirtualFolderAndServiceName(
                virtualFolderTemplate, serviceNameTemplate, out virtualPath, out serviceName);

            SuggestedReceiverVirtualPath = virtualPath;
            ReceiverServiceName = serviceName;
        }
    }
}
