/*
 * Provides one shared tracer for the explicit authentication code, looked up once by name from
 * TracerManager.
 */
using Obrotro.DeliveryServices.Diagnostics;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Diagnostics
{
    public static class ExplicitTracer
    {
        [Localizable(false)]
        public static readonly string ExplicitTracerName = TracerManager.OBROTRO_PREFIX + "Explicit";

        private static readonly Tracer InternalTracer;

        /// <summary>
        /// The name field's initializer runs before this body, so the lookup sees the full prefixed
        /// name.
        /// </summary>
        static ExplicitTracer()
        {
            InternalTracer = TracerManager.GetTracer(ExplicitTracerName);
            
        }
            
        public static Tracer Tracer
        {
            get { return InternalTracer; }
        }
    }
}
