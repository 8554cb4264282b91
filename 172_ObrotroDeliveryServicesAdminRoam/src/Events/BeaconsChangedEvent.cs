using Microsoft.Practices.Composite.Presentation.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Events
{
    /// <summary>
    /// Prism event whose payload is the refreshed beacons summary.
    /// </summary>
    public class BeaconsChangedEvent : CompositePresentationEvent<BeaconsSummary>
    {
    }
}
