/*
 * Defines an event whose payload is a RefreshErrorViewModel from the presentation controls, so
 * subscribers receive a view model rather than raw error data.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class WelcomeScreenErrorEvent : CompositePresentationEvent<RefreshErrorViewModel>
    {
    }
}
