/*
 * Defines an event whose whole payload is a single boolean value.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class WelcomeScreenLoadingEvent : CompositePresentationEvent<bool>
    {
    }
}
