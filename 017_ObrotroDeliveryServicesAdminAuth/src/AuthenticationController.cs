/*
 * Refreshes the authentication service state and broadcasts the outcome through the event
 * aggregator. RefreshAuthenticationSites publishes a start event, asks the business layer for site
 * summaries, and then publishes a changed notification carrying the first summary or null. Any
 * exception is logged and turned into a failed event by RaiseErrorEvent. Listeners therefore see a
 * start event followed by either a changed or a failed event, each tagged with the
 * "Authentication" service name.
 */
#region Namespace imports

using System;

using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Model.Events;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Properties;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils;

using Microsoft.Practices.Composite.Events;

#endregion

namespace Obrotro.DeliveryServices.Admin.Authentication
{
    /// <summary>
    /// Represents the Authentication controller class.  This class will manage the delegation of responsibility when interacting with the model.
    /// </summary>
    public class AuthenticationController
    {
        public static void RefreshAuthenticationSites()
        {
            // Resolved before the try block so the catch block can use the same aggregator to
            // publish the failure event.
            var eventAggregator = IoC.Resolve<IEventAggregator>();

            try
            {
                eventAggregator.GetEvent<ServiceRefreshStartedEvent>().Publish(new ServiceRefreshEventArgs("Authentication"));

                var bl = IoC.Resolve<IAuthenticationBL>();
                var summaries = bl.GetSummaries();
                AuthenticationSiteSummary summary = null;

                // Only the first summary is used. A null or empty list still produces the changed
                // event, with a null payload.
                if (summaries != null && summaries.Count > 0)
                {
                    summary = summaries[0];
                }
                
                eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Authentication", summary));
            }
            catch (Exception e)
            {
                Logger.LogException(e, Resources.AuthenticationController_RefreshAuthenticationSites_An_error_occured_during_refresh);
                RaiseErrorEvent(eventAggregator, e);
            }
        }

        /// <summary>
        /// The raise error event.
        /// </summary>
        /// <param name="eventAggregator">
        /// The event aggregator.
        /// </param>
        private static void RaiseErrorEvent(IEventAggregator eventAggregator, Exception e)
        {
            // The exception travels in the event args together with the service name.
            eventAggregator.GetEvent<ServiceRefreshFailedEvent>().Publish(new ServiceRefreshEventArgs("Authentication", e));
        }
    }
}
