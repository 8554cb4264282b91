/*
 * Holds the one Tracer shared by the message attributes and helpers, created once from
 * OBROTRO_PREFIX plus "SecurityMessageAttributes".
 */
namespace Obrotro.DeliveryServices.Security.Messages.Attributes.Helpers
{
    using Obrotro.DeliveryServices.Diagnostics;

    public static class MessageAttributeTracer
    {
        public static readonly string SecurityMessageAttributesTracerName = TracerManager.OBROTRO_PREFIX + "SecurityMessageAttributes";

        private static readonly Tracer tracer = TracerManager.GetTracer(SecurityMessageAttributesTracerName);

        public static Tracer Tracer
        {
            get
            {
                return tracer;
            }
        }
    }
}
