/*
 * Creates one shared Tracer in the static constructor, named with the TracerManager prefix plus
 * "Endpoints", and exposes it inside the assembly, where RoutingSectionParser uses it.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Web.Route
{
    public static class EndpointsTraceHelper
    {
        public static readonly string EndpointsTracerName =
            TracerManager.OBROTRO_PREFIX + "Endpoints";
        static readonly Tracer EndpointsTracer;

        static EndpointsTraceHelper()
        {
            EndpointsTracer = TracerManager.GetTracer(EndpointsTracerName);
        }

        internal static Tracer Tracer { get { return EndpointsTracer; } }
    }
}
