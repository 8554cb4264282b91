/*
 * Exposes one shared tracer for this assembly, created once in the static constructor under the
 * prefixed PnaProtocol.Resources name.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    internal class TraceHelper
    {
        static TraceHelper()
        {
            TraceHelper.Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "PnaProtocol.Resources");
        }

        internal static Tracer Tracer
        {
            get;
            private set;
        }
    }
}
