using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    /// <summary>
    /// The beacons of the roaming service: the internal beacon (the first of its list) and the
    /// external ones. Both lists start empty.
    /// </summary>
    public class BeaconsSummary
    {
        private readonly List<BeaconDTO> internalBeacons = new List<BeaconDTO>();

        private readonly List<BeaconDTO> externalBeacons = new List<BeaconDTO>();

        public List<BeaconDTO> InternalBeacons
        {
            get { return internalBeacons; }
        }

        public List<BeaconDTO> ExternalBeacons
        {
            get { return externalBeacons; }
        }
    }
}
