namespace Obrotro.DeliveryServices.Authentication.GallaVik
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Helper class for performing Authentication service tracing
    /// </summary>
    public static class TraceHelper
    {
        /// <summary>
        /// Tracer name for the GallaVik authentication service tracing
        /// </summary>
        public static readonly string GallaVikTracerName = TracerManager.OBROTRO_PREFIX + "GallaVik";

        /// <summary>
        /// The tracer for GallaVik authentication service tracing
        /// </summary>
        private static readonly Tracer tracer = TracerManager.GetTracer(GallaVikTracerName);

        /// <summary>
        /// Gets a reference to the GallaVik authentication service tracer.
        /// </summary>
        public static Tracer Tracer
        {
            // Returns the single tracer created when the class is first used. All callers share
            // it, and its name is the Obrotro prefix followed by GallaVik.
            get
            {
                return tracer;
            }
        }
    }
}
