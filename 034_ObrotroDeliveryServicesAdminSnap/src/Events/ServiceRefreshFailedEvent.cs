/*
 * Defines an event that carries ServiceRefreshEventArgs, naming the service and an optional
 * payload.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ServiceRefreshFailedEvent : CompositePresentationEvent<ServiceRefreshEventArgs>
    {
    }
}
