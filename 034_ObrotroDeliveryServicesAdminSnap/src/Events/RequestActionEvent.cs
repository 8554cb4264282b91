/*
 * Defines ServiceEventArgs, the base payload for service-scoped events: a service name plus an
 * optional payload object. It also defines an event that carries an action identifier alongside
 * the service name.
 */
using System;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class RequestActionEvent : CompositePresentationEvent<RequestActionEventArgs>
    {
    }

    public class ServiceEventArgs
    {
        public ServiceEventArgs(string serviceName)
        {
            ServiceName = serviceName;
        }

        public ServiceEventArgs(string serviceName, Object payload)
        {
            ServiceName = serviceName;
            Payload = payload;
        }

        public Object Payload { get; private set; }

        /// <summary>
        /// The name of the service that needs to be refreshed.
        /// </summary>
        public string ServiceName { get; private set; }
    }

    public class RequestActionEventArgs : ServiceEventArgs
    {
        /// <summary>
        /// This constructor goes through the base constructor that takes only a name, so Payload
        /// stays null.
        /// </summary>
        public RequestActionEventArgs(string serviceName, string actionId) : base(serviceName)
        {
            ActionId = actionId;
        }

        public string ActionId { get; private set; }
    }
}
