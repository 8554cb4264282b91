/*
 * Holds a single Tracer for the redirect component. The static constructor creates it once under
 * the shared prefix plus "PnaProtocol.Redirect".
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Redirect
{
    using Obrotro.DeliveryServices.Diagnostics;

    internal class TracerHelper
    {
        private static readonly Tracer tracer;

        internal static Tracer Tracer
        {
            get { return tracer; }
        }

        static TracerHelper()
        {
            tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "PnaProtocol.Redirect");
        }
    }
}
