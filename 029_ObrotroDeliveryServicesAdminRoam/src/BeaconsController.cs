namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons
{
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
    using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Microsoft.Practices.Composite.Events;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Controller that refreshes beacons and determines if host is executing BB commands.
    /// </summary>
    public static class BeaconsController
    {
        /// <summary>
        /// Host base Url
        /// </summary>
        private static string hostBaseUrl;

        /// <summary>
        /// Gets the authority and scheme portion of the Url of the host.
        /// </summary>
        private static string HostBaseUrl
        {
            get
            {
                // The host base Url is fetched once and cached for the life of the process; a null
                // or empty result is fetched again on the next read, so a failed lookup is retried
                // rather than remembered.
                if (string.IsNullOrEmpty(hostBaseUrl))
                {
                    IUtilitiesBL utilitiesBL = IoC.Resolve<IUtilitiesBL>();
                    // Only the Url is used here; the second out value is required by the call
                    // signature and then discarded.
                    long ignore;
                    utilitiesBL.GetBaseHostUri(out hostBaseUrl, out ignore);
                }
                return hostBaseUrl;
            }
        }

        /// <summary>
        /// Refresh beacons.
        /// </summary>
        public static void RefreshBeacons()
        {
            Logger.TraceInfo(@"BeaconsController.RefreshBeacons");

            // Resolved outside the try so the catch block can still publish the failure event with
            // it.
            IEventAggregator eventAggregator = IoC.Resolve<IEventAggregator>();

            Logger.TraceInfo(@"BeaconsController - Got event aggregator");

            try
            {
                // The started event is published before any data is read, so listeners see a start
                // even when the fetch below throws and only the failed event follows.
                eventAggregator.GetEvent<ServiceRefreshStartedEvent>()
                               .Publish(new ServiceRefreshEventArgs("Beacons"));

                Logger.TraceInfo(@"BeaconsController - beaconsrefreshstart event published");

                // Get the roaming BL.
                IRoamingBL roamingBL = IoC.Resolve<IRoamingBL>();
                // Both lists are filled before the changed event is published, so subscribers
                // never receive a summary holding internal beacons but no external ones.
                var beaconsSummary = new BeaconsSummary();

                Logger.TraceInfo(@"BeaconsController - adding internal beacons");

                // Add internal beacons.
                beaconsSummary.InternalBeacons.AddRange(roamingBL.GetBeacons(BeaconType.Internal));

                Logger.TraceInfo(@"BeaconsController - adding external beacons");

                // Add external beacons.
                beaconsSummary.ExternalBeacons.AddRange(roamingBL.GetBeacons(BeaconType.External));

                // Fire the refreshed event.
                eventAggregator.GetEvent<BeaconsChangedEvent>()
                               .Publish(beaconsSummary);

                Logger.TraceInfo(@"BeaconsController - beacons changed event published");
            }
            catch (Exception exception)
            {
                // Log the exception.
                Logger.LogException(exception, Properties.Resources.Error_BeaconsController_BeaconsRefresh);

                // Raise error event.
                RaiseErrorEvent(eventAggregator, exception);
            }
        }

        /// <summary>
        /// Raise an error event.
        /// </summary>
        /// <param name="eventAggregator">Event aggregator.</param>
        /// <param name="e">Exception.</param>
        private static void RaiseErrorEvent(IEventAggregator eventAggregator, Exception e)
        {
            // Published with the same "Beacons" name as the started event so listeners can pair a
            // failure with the refresh that began it.
            eventAggregator.GetEvent<ServiceRefreshFailedEvent>()
                         .Publish(new ServiceRefreshEventArgs("Beacons", e));
        }

        /// <summary>
        /// Check if there is an internal beacon and create a default if theres none.
        /// </summary>
        internal static void EnsureThereIsAnInternalBeacon()
        {
            var roamingBL = IoC.Resolve<IRoamingBL>();
            var beacons = roamingBL.GetBeacons(BeaconType.Internal);
            // A null result is treated the same as an empty list, so either one leads to a default
            // being created.
            if (beacons == null || beacons.Count == 0)
            {
                var defaultInternalBeacon = CreateDefaultInternalBeacon();
                // This writes the default to the store; the caller refreshes afterwards to make
                // the new beacon visible.
                roamingBL.SetInternalBeacon(defaultInternalBeacon);

                Logger.TraceInfo(@"BeaconsController.CreateDefaultInternalBeacon: Created a new internal beacon '{0}'.", defaultInternalBeacon.Address);
            }
            else
            {
                // Only the first internal beacon is logged; any others are left as they are.
                Logger.TraceInfo(@"BeaconsController.CreateDefaultInternalBeacon: Internal beacon '{0}' already defined.", beacons[0].Address);
            }
        }

        /// <summary>
        /// Create a default internal beacon using the host base Url.
        /// </summary>
        /// <returns>The beacon.</returns>
        internal static BeaconDTO CreateDefaultInternalBeacon()
        {
            // The address is the cached host base Url, so it is only as current as the first
            // successful lookup in this process.
            BeaconDTO defaultInternalBeacon = new BeaconDTO
            {
                Address = HostBaseUrl,
            };

            return defaultInternalBeacon;
        }

        /// <summary>
        /// Checks if the specified beacon's end point is the same as the host's authority and scheme.
        /// </summary>
        /// <param name="beacon">Beacon to check.</param>
        /// <returns>False if it is, true otherwise.</returns>
        internal static bool BeaconAddressIsHostBaseUrl(BeaconDTO beacon)
        {
            // The result is negated: it is true when the address differs from the host base Url,
            // ignoring case, and false when they match. A null Address throws here.
            return !beacon.Address.Equals(HostBaseUrl, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
