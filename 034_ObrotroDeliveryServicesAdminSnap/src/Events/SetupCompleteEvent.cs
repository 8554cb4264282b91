/*
 * Defines an event whose payload derives from ServiceEventArgs. Its two constructors only forward
 * to the matching base constructors.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class SetupCompleteEvent : CompositePresentationEvent<SetupCompleteEventArgs>
    {
    }

    public class SetupCompleteEventArgs : ServiceEventArgs
    {
        public SetupCompleteEventArgs(string serviceName) : base(serviceName)
        {
        }

        public SetupCompleteEventArgs(string serviceName, object payload) : base(serviceName, payload)
        {
        }
    }
}
