/*
 * Defines an event whose payload is a bare EventArgs, so it carries no data beyond the signal.
 */
using System;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class RequiresPropagationCheckEvent : CompositePresentationEvent<EventArgs>
    {
    }
}
