namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode
{
    using Obrotro.DeliveryServices.Admin.Cluster.Model;
    using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Microsoft.Practices.Composite.Events;
    using System;

    /// <summary>
    /// Class that is responsible for fetching the cluster details
    /// </summary>
    public static class ClusterController
    {
        /// <summary>
        /// This method collects all the required near live data for the cluster scope node.
        /// </summary>
        public static void RefreshClusterDetails()
        {
            IEventAggregator eventAggregator = Admin.Utils.IoC.Resolve<IEventAggregator>();
            IClusterConfigurationBL _BL = Admin.Utils.IoC.Resolve<IClusterConfigurationBL>();

            try
            {
                // The started event is published before the summary is fetched, so a slow call to
                // GetSummary leaves subscribers in the refreshing state until the changed or
                // failed event arrives.
                eventAggregator.GetEvent<ServiceRefreshStartedEvent>().Publish(new ServiceRefreshEventArgs("Cluster"));

                ClusterNodeSummary _clusterNodeSummary = _BL.GetSummary();
                eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Cluster", _clusterNodeSummary));
            }
            catch (Exception e)
            {
                Logger.LogException(e, Admin.Cluster.ScopeNode.Properties.Resources.ClusterController_RefreshSummary_An_error_occured_during_refresh);
                // Errors are not rethrown; subscribers learn of the failure only through
                // ServiceRefreshFailedEvent, which carries the same "Cluster" key as the other two
                // events.
                RaiseErrorEvent(eventAggregator, e);
            }
        }

        /// <summary>
        /// Raises the error event.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="e">The error that occured during refresh.</param>
        private static void RaiseErrorEvent(IEventAggregator eventAggregator, System.Exception e)
        {
            eventAggregator.GetEvent<ServiceRefreshFailedEvent>().Publish(new ServiceRefreshEventArgs("Cluster", e));
        }
    }
}
