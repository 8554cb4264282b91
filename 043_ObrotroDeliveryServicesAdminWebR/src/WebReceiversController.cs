/*
 * Refreshes the web receiver site list and reports progress over the event aggregator: a start
 * event first, then either a changed event carrying the fetched list or a failed event carrying
 * the exception. Services come from the IoC container on each call.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model.Events;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Practices.Composite.Events;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Properties;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode
{
    class WebReceiversController
    {
        public static void RefreshSiteList()
        {
            // Resolved outside the try so the catch block can publish the failure through it.
            IEventAggregator eventAggregator = IoC.Resolve<IEventAggregator>();
            try
            {
                eventAggregator.GetEvent<SitesRefreshStartedEvent>().Publish(true);
                IWebReceiversBL bl = IoC.Resolve<IWebReceiversBL>();
                List<SiteSummary> refreshedSiteList = bl.GetSites();
                eventAggregator.GetEvent<SitesChangedEvent>().Publish(refreshedSiteList);
            }
            catch (Exception ex)
            {
                // Exceptions from the try are logged and published, not rethrown.
                Logger.LogException(ex, Resources.AuthenticationController_RefreshAuthenticationSites_An_error_occured_during_refresh);
                RaiseErrorEvent(eventAggregator, ex);
            }
        }

        private static void RaiseErrorEvent(IEventAggregator eventAggregator, Exception e)
        {
            eventAggregator.GetEvent<SitesRefreshFailedEvent>().Publish(e);
        }
    }
}
