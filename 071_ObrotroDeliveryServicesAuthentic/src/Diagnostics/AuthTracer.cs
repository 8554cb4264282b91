/*
 * Creates one Tracer shared by authentication code. The static constructor builds the tracer name
 * from TracerManager's prefix and fetches that tracer, and every Tracer read returns the same
 * instance.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics
{
    using Obrotro.DeliveryServices.Diagnostics;

    public class AuthTracer
    {
        public static readonly string AuthenticationTracerName;
        private static readonly Tracer tracer;

        public static Tracer Tracer
        {
            get
            {
                return tracer;
            }
        }

        static AuthTracer()
        {
            AuthenticationTracerName = TracerManager.OBROTRO_PREFIX + "AuthenticationServices";

            tracer = TracerManager.GetTracer(AuthenticationTracerName);
        }
    }
}
