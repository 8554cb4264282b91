using Microsoft.Practices.Composite.Presentation.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Events
{
    /// <summary>
    /// Prism event whose payload is the gateway selected in the gateways list (null for none).
    /// </summary>
    public class GatewaySelectionChangedEvent : CompositePresentationEvent<ExtendedGatewayDTO>
    {
    }
}
