/*
 * Creates the tracer named OBROTRO_PREFIX plus "ServiceHosting" once, in the static constructor,
 * and exposes it through a read-only property that all tracing in this host uses.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Diagnostics
{
    public static class TraceHelper
    {
        /// <summary>
        /// The tracer name is TracerManager.OBROTRO_PREFIX followed by "ServiceHosting".
        /// </summary>
        internal static readonly string ServiceHostingTracerName = TracerManager.OBROTRO_PREFIX + "ServiceHosting";
        private static readonly Tracer tracer;

        public static Tracer Tracer
        {
            get { return tracer; }
        }

        static TraceHelper()
        {
            tracer = TracerManager.GetTracer(ServiceHostingTracerName);
        }
    }
}
