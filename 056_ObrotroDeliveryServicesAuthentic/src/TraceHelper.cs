/*
 * Holds the single shared tracer of the explicit authentication core, created when the class is
 * first used.
 */
namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// The tracer of the explicit authentication core.
    /// </summary>
    public static class TraceHelper
    {
        public static readonly string ExplicitCoreTracerName = TracerManager.OBROTRO_PREFIX + "ExplicitCore";

        /// <summary>
        /// Static fields initialise in textual order, so the tracer name must stay declared above
        /// this line, or GetTracer would receive null.
        /// </summary>
        private static readonly Tracer tracer = TracerManager.GetTracer(ExplicitCoreTracerName);

        public static Tracer Tracer
        {
            get
            {
                return tracer;
            }
        }
    }
}
