namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;

    /// <summary>
    /// The Site Location ViewModel
    /// </summary>
    public class SiteLocationViewModel 
        : ServiceLocationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SiteLocationViewModel" /> class.
        /// </summary>
        public SiteLocationViewModel()
            : this(IoC.Resolve<IUtilitiesBL>(), IoC.Resolve<IiisBL>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SiteLocationViewModel" /> class.
        /// </summary>
        /// <param name="utilitiesBL">The utilities BL.</param>
        /// <param name="iisBL">The IIS BL.</param>
        public SiteLocationViewModel(IUtilitiesBL utilitiesBL, IiisBL iisBL)
            : base(utilitiesBL, iisBL)
        {
            // Back navigation is hidden on this page.
            TitleText = ScopeNode.Properties.Resources.SiteLocationViewModel_ReceiverServiceLocationViewModel_Define_Receiver_Location;
            DescriptionText = ScopeNode.Properties.Resources.SiteLocationViewModel_ReceiverServiceLocationViewModel_Specify_the_site_location_where_the_service_is_hosted___This_determines_the_site_URL;
            ShowBack = false;
        }

        /// <summary>
        ///  Gets the service name template.
        /// </summary>
        /// <value>The service name template.</value>
        protected override string ServiceNameTemplate
        {
            get { return ScopeNode.Properties.Resources.SiteLocationViewModel_Web_Site; }
        }

        /// <summary>
        ///  Gets the virtual folder template.
        /// </summary>
        /// <value>The virtual folder template.</value>
        protected override string VirtualFolderTemplate
        {
            get { return ScopeNode.Properties.Resources.SiteLocationViewModel_VirtualFolderTemplate; }
        }

        /// <summary>
        /// Gets all the receiver sites
        /// </summary>
        private List<SiteSummary> ReceiverSites
        {
            get
            {
                // Resolved and queried on every access, so each use of ReceiverSites calls
                // GetSites again.
                var receiverBL = IoC.Resolve<IWebReceiversBL>();
                return receiverBL.GetSites();
            }
        }

        /// <summary>
        /// Gets the derived virtual folder and service name.
        /// </summary>
        /// <param name="virtualFolderTemplate">The virtual folder template.</param>
        /// <param name="serviceNameTemplate">Name of the service name template.</param>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="serviceName">Name of the service.</param>
        public void GetDerievedVirtualFolderAndServiceName(
            string virtualFolderTemplate, string serviceNameTemplate, out string virtualPath, out string serviceName)
        {
            GetAvailableVirtualFolderAndServiceName(
                virtualFolderTemplate,
                serviceNameTemplate,
                out virtualPath,
                out serviceName);
        }

        /// <summary>
        /// Determines whether name is already reserved for an existing receiver site. 
        /// </summary>
        /// <param name="suggestServiceName">The suggested service name.</param>
        /// <returns>
        /// true - when a receiver site with such name exists; false - otherwise.
        /// </returns>
        protected override bool IsServiceNameTaken(string suggestServiceName)
        {
            Logger.TraceInfo("WR SiteLocationViewModel- IsServiceNameTaken called: {0}", suggestServiceName);

            // Up to three separate GetSites calls can happen in this method, one per ReceiverSites
            // read.
            if (ReceiverSites == null || ReceiverSites.Count <= 0)
            {
                Logger.TraceInfo("ReceiverSites is null or count is <= 0");
                return false;
            }

            // Names match ignoring case, so "Store Web" and "store web" count as taken.
            var found = ReceiverSites.Any(
                        site =>
                        site.IISSiteDetails.FriendlyName.Equals(suggestServiceName, StringComparison.InvariantCultureIgnoreCase));

            Logger.TraceInfo("IsSiteFound with name '{0}': {1}", suggestServiceName, found);

            return found;
        }
    }
}
