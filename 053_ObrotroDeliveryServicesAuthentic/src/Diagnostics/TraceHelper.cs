/*
 * Builds one tracer named with the shared Obrotro prefix plus "MireTorAuthentication" and exposes
 * it through a static property.
 */
namespace Obrotro.DeliveryServices.Authentication.MireTor.Diagnostics
{
    using Obrotro.DeliveryServices.Diagnostics;

    public static class TraceHelper
    {
        public static readonly string MireTorAuthTracerName;

        private static readonly Tracer InternalTracer;

        /// <summary>
        /// The name is assigned first because the tracer lookup uses it.
        /// </summary>
        static TraceHelper()
        {
            MireTorAuthTracerName = TracerManager.OBROTRO_PREFIX + "MireTorAuthentication";

            InternalTracer = TracerManager.GetTracer(MireTorAuthTracerName);
        }

        public static Tracer Tracer
        {
            get
            {
                return InternalTracer;
            }
        }
    }
}
