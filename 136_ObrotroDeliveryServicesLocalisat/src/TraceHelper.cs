using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// Helper class for tracing localisation service
    /// </summary>
    public static class TraceHelper
    {
        /// <summary>
        /// The localisation service tracer
        /// </summary>
        public static readonly string TracerName;

        private static readonly Tracer LocalisationTracer;

        static TraceHelper()
        {
            // Built once in the static constructor; every localisation class shares this tracer
            // through its static field.
            TracerName = Diagnostics.TracerManager.OBROTRO_PREFIX + "Localisation";
            LocalisationTracer = TracerManager.GetTracer(TracerName);
        }

        /// <summary>
        /// The tracer instance for the localisation service
        /// </summary>
        public static Tracer Tracer
        {
            get { return LocalisationTracer; }
        }
    }
}
