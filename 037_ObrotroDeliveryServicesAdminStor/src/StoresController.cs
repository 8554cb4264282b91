/*
 * Reloads the store list and reports the outcome through the event aggregator. It first publishes
 * a started event, then either a changed notification that carries the new summaries, or, after
 * logging, a failed event that carries the exception.
 */
namespace Obrotro.DeliveryServices.Admin.Stores
{
    using System;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Microsoft.Practices.Composite.Presentation.Events;

    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;

    public class StoresController
    {
        /// <summary>
        /// Refresh the Store list
        /// </summary>
        public static void RefreshStoreList()
        {
            // The aggregator is resolved outside the try block so that the catch block can still
            // publish the failure. If this resolve itself fails, the exception goes to the caller.
            var eventAggregator = IoC.Resolve<Microsoft.Practices.Composite.Events.IEventAggregator>();
            try
            {
                // Published before the lookup, so listeners learn that a "Stores" refresh began
                // even if GetStores later throws.
                eventAggregator.GetEvent<ServiceRefreshStartedEvent>().Publish(new ServiceRefreshEventArgs("Stores"));

                IStoresBL storesBL = IoC.Resolve<IStoresBL>();
                List<StoreSiteSummary> storesSummaries = storesBL.GetStores();
                eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Stores", storesSummaries));
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into a failure event instead of being rethrown,
                // so callers do not receive the refresh error.
                Logger.LogException(ex, Properties.Resources.StoresController_RefreshSites_An_error_occured_during_refresh);

                RaiseErrorEvent(eventAggregator, ex);
            }
        }

        private static void RaiseErrorEvent(Microsoft.Practices.Composite.Events.IEventAggregator eventAggregator, Exception ex)
        {
            eventAggregator.GetEvent<ServiceRefreshFailedEvent>().Publish(new ServiceRefreshEventArgs("Stores", ex));
        }
    }
}
