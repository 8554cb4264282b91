namespace Obrotro.DeliveryServices.Authentication.Certificate.Diagnostics
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Provides diagnostic tracing support for the authentication.
    /// </summary>
    public static class TraceHelper
    {
        /// <summary>
        /// Trace Source Name for Certificate authentication component tracing.
        /// </summary>
        public static readonly string CertificateAuthTracerName = TracerManager.OBROTRO_PREFIX + "CertificateAuthentication";

        /// <summary>
        /// Internal Tracer.
        /// </summary>
        private static readonly Tracer InternalTracer = TracerManager.GetTracer(CertificateAuthTracerName);

        /// <summary>
        /// Gets the public Tracer for use by External classes.
        /// </summary>
        public static Tracer Tracer
        {
            // Every caller shares one tracer, created once under the prefixed certificate
            // authentication name, so trace switches apply to this component as a whole.
            get { return InternalTracer; }
        }
    }
}
