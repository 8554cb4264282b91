/*
 * Prism event whose payload is the protocol list after the deployed protocols change.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model.Events
{
    public class DeployedProtocolsChangedEvent : CompositePresentationEvent<System.Collections.Generic.IList<AuthenticationProtocol>>
    {        
    }
}
