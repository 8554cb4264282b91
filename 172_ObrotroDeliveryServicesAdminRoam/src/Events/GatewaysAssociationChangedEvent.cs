/*
 * Composite presentation event whose payload is a List of ExtendedGatewayDTO, so one publish
 * carries a whole set of gateways at once.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Microsoft.Practices.Composite.Presentation.Events;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Events
{
    public class GatewaysAssociationChangedEvent : CompositePresentationEvent<List<ExtendedGatewayDTO>>
    {
    }
}
