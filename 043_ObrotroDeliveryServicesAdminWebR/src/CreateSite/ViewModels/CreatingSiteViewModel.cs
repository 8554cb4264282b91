namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.ViewModels
{
    using System;
    using System.Threading;

    using Obrotro.DeliveryServices.Admin.Exceptions;
    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;

    using Microsoft.Practices.Unity;

    /// <summary>
    /// The Creating Site view model.
    /// </summary>
    public class CreatingSiteViewModel 
        : CreatingViewModel
    {
        /// <summary>
        /// Contains the service location information.
        /// </summary>
        private readonly ServiceLocationViewModel serviceLocationViewModel;

        /// <summary>
        /// Contains the store url information.
        /// </summary>
        private readonly StoreUrlViewModel storeUrlViewModel;

        /// <summary>
        /// Contains the error information.
        /// </summary>
        private readonly ErrorViewModel errorViewModel;

        /// <summary>
        /// Indicates if the wizard has created web receiver site.
        /// </summary>
        private bool created;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreatingSiteViewModel"/> class.
        /// </summary>
        public CreatingSiteViewModel()
        {
            // The resolved business object may be replaced afterwards by property injection
            // through the Dependency attribute.
            ProgressText = Properties.Resources.WizardProgressText;
            WebReceiversBL = IoC.Resolve<IWebReceiversBL>();
            SkipSiteCreation = false;
        }

        /// <summary>
        /// Creating Site ViewModel having option to skip site model
        /// </summary>
        /// <param name="skipCreation"> Skip Site Creation</param>
        public CreatingSiteViewModel(bool skipCreation)
            : this()
        {
            // Runs after the parameterless constructor, so this value overrides the false set
            // there.
            SkipSiteCreation = skipCreation;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreatingSiteViewModel"/> class.
        /// </summary>
        public CreatingSiteViewModel(ServiceLocationViewModel serviceLocationViewModel, StoreUrlViewModel storeUrlViewModel, ErrorViewModel errorViewModel)
            : this()
        {
            // Only this constructor sets these fields; instances built by the other constructors
            // have them null; the non-skip path dereferences them, the error handlers check first.
            this.serviceLocationViewModel = serviceLocationViewModel;
            this.storeUrlViewModel = storeUrlViewModel;
            this.errorViewModel = errorViewModel;
        }

        /// <summary>
        /// Gets or sets the web receiver object.
        /// </summary>
        /// <value>The web receiver object.</value>
        [Dependency]
        public IWebReceiversBL WebReceiversBL { get; set; }

        /// <summary>
        /// Gets or sets the site summary model.
        /// </summary>
        /// <value>The site summary model.</value>
        public virtual SiteSummary SiteSummary { get; set; }

        /// <summary>
        /// Indicate Whether skip creating WebSite
        /// </summary>
        public bool SkipSiteCreation { get; set; }

        /// <summary>
        /// Called when [show].
        /// </summary>
        public override void OnShow()
        {
            Logger.TraceInfo("SkipSiteCreation is set to {0}", SkipSiteCreation);

            // Creation runs on a worker thread so the wizard page stays responsive; completion and
            // errors are reported through RaiseCompleted and RaiseError from that thread.
            var startSiteThread = new ThreadStart(CreateSite);

            var execThread = new Thread(startSiteThread) { Name = "Create WebReceiver Site" };
            execThread.Start();
        }
        
        /// <summary>
        /// Creates a web receiver site.
        /// </summary>
        protected void CreateSite()
        {
            Logger.TraceInfo("Creating receiver site");

            try
            {
                // With skipping, no site is created and the summary comes from the first existing
                // store instead.
                if (SkipSiteCreation)
                {
                    GetSiteSummaries();
                }
                else
                {
                    var createSiteInfo = GetCreateSiteInfoModel();
                    WebReceiversBL.CreateSite(createSiteInfo);

                    // Set straight after CreateSite returns, before the summary is read, so a
                    // failure while fetching the summary still leaves this flag recording that the
                    // site exists.
                    created = true;

                    GetSiteSummaries(createSiteInfo);

                    Logger.TraceInfo(
                        "CreateSite: Web Receiver site created with [FriendlyName: {0}] [ServiceID: {1}]",
                        SiteSummary.IISSiteDetails.FriendlyName,
                        SiteSummary.ServiceId);

                    // Reads SiteSummary set just above; if GetSummary returned null this throws
                    // and lands in the general catch below.
                    CreatedServiceName = SiteSummary.IISSiteDetails.FriendlyName;
                }

                RaiseCompleted();
            }
            catch (DeliveryServicesAdminException ex)
            {
                // Admin exceptions carry a message fit for the user, so it is shown as is.
                Logger.LogException(ex, Properties.Resources.CreatingSiteViewModel_CreateSite_An_error_occured);

                if (errorViewModel != null)
                    errorViewModel.ErrorDescription = ex.Message;
                RaiseError(new WizardErrorEventArgs(ex.Message));
            }
            catch (Exception ex)
            {
                // Any other exception gets the generic resource text so internal details are not
                // shown; the full exception is still logged.
                var error = Properties.Resources.CreatingSiteViewModel_CreateSite_An_error_occured;
                Logger.LogException(ex, error);

                if (errorViewModel != null)
                    errorViewModel.ErrorDescription = error;
                RaiseError(new WizardErrorEventArgs(error));
            }
        }

        private void GetSiteSummaries(CreateSiteInfo createSiteInfo)
        {
            SiteSummary = WebReceiversBL.GetSummary(createSiteInfo);
        }

        private void GetSiteSummaries()
        {
            var sites = WebReceiversBL.GetStores();
            // Throws if GetStores returns an empty list; the general catch in CreateSite then
            // reports the generic error.
            SiteSummary = sites[0];
        }

        private CreateSiteInfo GetCreateSiteInfoModel()
        {
            // The host ID is fetched alongside the base URL but not used here.
            var utilsBL = IoC.Resolve<IUtilitiesBL>();

            long hostID;
            string hostBaseUrl;
            utilsBL.GetBaseHostUri(out hostBaseUrl, out hostID);

            Logger.TraceInfo(
                "GetCreateSiteInfoModel: [ReceiverServiceName: {0}] [ReceiverVirtualPath: {1}]",
                storeUrlViewModel.ReceiverServiceName,
                storeUrlViewModel.SuggestedReceiverVirtualPath);

            // The names chosen on the store URL page are copied onto the location view model
            // before GetIISDetails reads it, so this order must be kept.
            serviceLocationViewModel.FriendlyName = storeUrlViewModel.ReceiverServiceName;
            serviceLocationViewModel.VirtualFolder = storeUrlViewModel.SuggestedReceiverVirtualPath;

            var createSiteInfo = new CreateSiteInfo(
                hostBaseUrl, serviceLocationViewModel.SelectedIISSite)
            {
                IISSiteDetails = GetIISDetails(serviceLocationViewModel),
                StoreUrl = storeUrlViewModel.SelectedStoreUrl
            };

            Logger.TraceInfo("Creating receiver site with following details:");
            Logger.TraceInfo(
                "[StoreFriendlyName: {0}] [SiteId: {1}] [ReceiverFriendlyName: {2}] [ReceiverVirtualPath: {3}] " + 
                "[HostBaseUrl: {4}] [UseHttps: {5}] [StoreUrl: {6}]",
                storeUrlViewModel.SelectedStore.StoreFriendlyName,
                createSiteInfo.IISSiteDetails.Id,
                createSiteInfo.IISSiteDetails.FriendlyName,
                createSiteInfo.IISSiteDetails.VirtualPath,
                createSiteInfo.HostBaseUrl,
                createSiteInfo.UseHttps,
                createSiteInfo.StoreUrl);

            return createSiteInfo;
        }
    }
}
