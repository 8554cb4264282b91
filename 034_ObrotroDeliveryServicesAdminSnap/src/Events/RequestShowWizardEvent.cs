/*
 * Defines an event that carries a ServiceEventArgs payload naming a service.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class RequestShowWizardEvent : CompositePresentationEvent<ServiceEventArgs>
    {
    }
}
