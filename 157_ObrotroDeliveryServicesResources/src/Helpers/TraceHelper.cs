using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    /// <summary>
    /// Utility class used to set up trace listeners
    /// </summary>
    public static class TraceHelper
    {
        /// <summary>
        /// Common prefix for Tracer names
        /// </summary>
        public static readonly string ResourcesCommonWebTracerName;
        
        // The tracer used by all clients of this library
        private static readonly Tracer ResourcesCommonTracer;

        /// <summary>
        /// The name is built before the tracer is fetched, because the lookup uses it.
        /// </summary>
        static TraceHelper()
        {
            ResourcesCommonWebTracerName = TracerManager.OBROTRO_PREFIX + "ResourcesCommonWeb";
            ResourcesCommonTracer = TracerManager.GetTracer(ResourcesCommonWebTracerName);
        }

        /// <summary>
        /// returns tracer for this assembly.
        /// </summary>
        public static Tracer Tracer
        {
            // Every caller gets the same tracer instance, created once in the static constructor.
            get { return ResourcesCommonTracer; }
        }
    }
}
