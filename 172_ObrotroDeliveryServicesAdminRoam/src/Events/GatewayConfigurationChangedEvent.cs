/*
 * Composite presentation event that is published and subscribed with a single ExtendedGatewayDTO
 * as its payload.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Events
{
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

    public class GatewayConfigurationChangedEvent : CompositePresentationEvent<ExtendedGatewayDTO>
    {
    }
}
