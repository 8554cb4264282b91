/*
 * Provides the one named tracer shared by the detector and logger, created once when the class is
 * initialised.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public static class TraceHelper
    {
        public static readonly string TracerName = TracerManager.OBROTRO_PREFIX + "GatewayIdentification";

        public static Tracer Tracer
        {
            get { return tracer; }
        }

        private static readonly Tracer tracer = TracerManager.GetTracer(TracerName);
    }
}
