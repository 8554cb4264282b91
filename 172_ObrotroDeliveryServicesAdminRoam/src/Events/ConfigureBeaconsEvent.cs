using Microsoft.Practices.Composite.Presentation.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Events
{
    /// <summary>
    /// Prism event that asks the beacons node to let the user configure the beacons, e.g. after a
    /// gateway was added; the payload names the asking service.
    /// </summary>
    public class ConfigureBeaconsEvent : CompositePresentationEvent<ServiceEventArgs>
    {
    }
}
