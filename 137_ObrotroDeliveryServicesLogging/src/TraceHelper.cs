using System.ComponentModel;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Logging
{
    /// <summary>
    /// Common diagnostic tracing facilities for the module.
    /// </summary>
    public static class TraceHelper
    {
        /// <summary>
        /// Logging trace source.
        /// </summary>
        [Localizable(false)]
        public static readonly string TracerName = TracerManager.OBROTRO_PREFIX + "Logging";

        /// <summary>
        /// Static logging trace source.
        /// </summary>
        private static readonly Tracer LoggingTracer = TracerManager.GetTracer(TracerName);

        /// <summary>
        /// Gets the logging trace source instance.
        /// </summary>
        public static Tracer Tracer
        {
            // The same tracer instance is shared by every class in this module.
            get
            {
                return LoggingTracer;
            }
        }
    }
}
