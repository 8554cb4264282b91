using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc {
    /// <summary>
    /// Central location for the tracers used by MVC extensions library.
    /// This class provides an abstraction over the underlying tracers so the
    /// power of the tracers can be preserved and instrumentation can be easily
    /// changed.
    /// </summary>
    public static class TraceHelper {

        /// <summary>
        /// The tracer name is the shared prefix followed by "MVC".
        /// </summary>
        public static readonly string MvcTracerName = TracerManager.OBROTRO_PREFIX + "MVC";

        private static readonly Tracer tracer;

        /// <summary>
        /// The tracer is fetched once per AppDomain in the static constructor and shared by every
        /// caller.
        /// </summary>
        static TraceHelper() {
            tracer = TracerManager.GetTracer(MvcTracerName);
        }

        /// <summary>
        /// Gets the tracer for Obrotro MVC Helpers
        /// </summary>
        /// <remarks>
        /// Obrotro MVC Helpers trace information when making requests: 
        /// TimedController - information about the MVC timer is logged
        /// RouteTableExtensions - information about the MVC request route being dispatched
        /// </remarks>
        public static Tracer Tracer {
            get {
                return tracer;
            }
        }
    }
}
