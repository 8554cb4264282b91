/*
 * Gives the security code one tracer, created once in the static constructor under the prefixed
 * "Security" name, so every read of Tracer returns the same instance.
 */
using System.ComponentModel;
using DS = Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Diagnostics
{
    public static class Trace
    {
        [Localizable(false)]
        public static readonly string SecurityTracerName = DS.TracerManager.OBROTRO_PREFIX + "Security";

        private static readonly DS.Tracer tracer;

        static Trace()
        {
            Trace.tracer = DS.TracerManager.GetTracer(Trace.SecurityTracerName);
        }

        public static DS.Tracer Tracer
        {
            get { return Trace.tracer; }
        }
    }
}
