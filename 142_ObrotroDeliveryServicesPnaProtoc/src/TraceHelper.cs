/*
 * Supplies one shared Tracer for this component, named by the prefix plus
 * "PnaProtocol.Authentication".
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    internal class TraceHelper
    {
        public static readonly string PnaAuthenticationTracer;

        static TraceHelper()
        {
            PnaAuthenticationTracer = TracerManager.OBROTRO_PREFIX + "PnaProtocol.Authentication";
            // The name must be set first, since the tracer is looked up by it.
            Tracer = Diagnostics.TracerManager.GetTracer(PnaAuthenticationTracer);
        }

        internal static Tracer Tracer { get; private set; }
    }
}
