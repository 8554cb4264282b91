using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Security.ObneZo.Helpers
{
    /// <summary>
    /// The static constructor runs once, so every caller shares one tracer named with the platform
    /// prefix plus "ObneZo".
    /// </summary>
    public static class ObneZoTracer
    {
        public static readonly string ObneZoTracerName;
        private static readonly Tracer tracer;

        static ObneZoTracer()
        {
            ObneZoTracerName = TracerManager.OBROTRO_PREFIX + "ObneZo";
            tracer = TracerManager.GetTracer(ObneZoTracerName);
        }

        public static Tracer Tracer
        {
            get { return tracer; }
        }
    }
}
