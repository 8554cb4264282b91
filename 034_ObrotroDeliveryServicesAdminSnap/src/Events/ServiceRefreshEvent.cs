/*
 * Builds a small payload hierarchy on ServiceEventArgs. Refresh args take an optional payload,
 * changed args have only a constructor that takes a payload, and a notification event carries the
 * changed args.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ServiceRefreshEventArgs : ServiceEventArgs
    {
        public ServiceRefreshEventArgs(string serviceName) : base(serviceName)
        {
        }

        public ServiceRefreshEventArgs(string serviceName, object payload) : base(serviceName, payload)
        {
        }
    }

    public class ServiceChangedEventArgs : ServiceRefreshEventArgs
    {
        public ServiceChangedEventArgs(string serviceName, object payload) : base(serviceName, payload)
        {
        }
    }

    public class ServiceChangedNotificationEvent : CompositePresentationEvent<ServiceChangedEventArgs>
    {
    }
}
