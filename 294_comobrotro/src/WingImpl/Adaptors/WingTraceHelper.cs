using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.WingImpl.Adaptors
{
    /// <summary>
    /// The tracers of the WING core: one general, and one each for launches, the XML service
    /// network traffic, the socket pool and RADE message validation. They share the prefix of the
    /// service core's tracer, so all WING traces group together.
    /// </summary>
    public static class WingTraceHelper
    {
        public static readonly string WING_CORE_TRACER_NAME = TracerManager.OBROTRO_PREFIX + "WingServiceCore";

        private static readonly Tracer tracer = TracerManager.GetTracer(WING_CORE_TRACER_NAME);
        private static readonly Tracer launchTracer = TracerManager.GetTracer(WING_CORE_TRACER_NAME + ".Launch");
        private static readonly Tracer networkTracer = TracerManager.GetTracer(WING_CORE_TRACER_NAME + ".Network");
        private static readonly Tracer socketPoolTracer = TracerManager.GetTracer(WING_CORE_TRACER_NAME + ".SocketPool");
        private static readonly Tracer radeValidation = TracerManager.GetTracer(WING_CORE_TRACER_NAME + ".RadeValidation");

        public static Tracer Tracer
        {
            get { return tracer; }
        }

        public static Tracer LaunchTracer
        {
            get { return launchTracer; }
        }

        public static Tracer NetworkTracer
        {
            get { return networkTracer; }
        }

        public static Tracer SocketPoolTracer
        {
            get { return socketPoolTracer; }
        }

        public static Tracer RadeValidation
        {
            get { return radeValidation; }
        }
    }
}
