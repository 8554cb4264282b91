/*
 * Holds the single tracer for the WING core, looked up once by the prefixed name "WingServiceCore"
 * when the class initialises.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    public static class TraceHelper
    {
        public static readonly string WING_CORE_TRACER_NAME = TracerManager.OBROTRO_PREFIX + "WingServiceCore";
        private static readonly Tracer tracer = TracerManager.GetTracer(WING_CORE_TRACER_NAME);

        public static Tracer Tracer
        {
            get { return tracer; }
        }
    }
}
