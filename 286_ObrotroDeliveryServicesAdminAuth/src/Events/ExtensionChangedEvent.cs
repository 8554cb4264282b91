/*
 * Defines a composite presentation event, carrying plain EventArgs, that signals a change in
 * extensions.
 */
using Microsoft.Practices.Composite.Presentation.Events;
using System;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Events
{
    /// <summary>
    /// Event related to extension changes
    /// </summary>
    public class ExtensionChangedEvent : CompositePresentationEvent<EventArgs>
    {
        /// <summary>
        /// The public parameterless constructor lets the event be created without arguments.
        /// </summary>
        public ExtensionChangedEvent()
        {
        }
    }
}
