/*
 * When this refresh request is published, a PluggableScopeNodeBase refreshes if the payload is
 * null or its ServiceName equals the node's PluginName.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class RequestRefreshEvent : CompositePresentationEvent<ServiceEventArgs>
    {
    }
}
