namespace Obrotro.DeliveryServices.Authentication.Kerberos.Diagnostics
{
    using System.ComponentModel;

    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// The Kerberos Tracer
    /// </summary>
    public static class KerberosTracer
    {
        /// <summary>
        /// The name of the <see cref="Tracer" /> for operations related to Kerberos.
        /// </summary>
        [Localizable(false)]
        public static readonly string KerberosTracerName;

        /// <summary>
        /// The tracer that is surface for tracing
        /// </summary>
        private static readonly Tracer InternalTracer;

        /// <summary>
        /// Initializes static members of the <see cref="KerberosTracer" /> class.
        /// </summary>
        static KerberosTracer()
        {
            // Runs once per AppDomain; every Kerberos trace message goes through this single named
            // tracer.
            KerberosTracerName = TracerManager.OBROTRO_PREFIX + "Kerberos";
            InternalTracer = TracerManager.GetTracer(KerberosTracerName);
        }

        /// <summary>
        /// Gets the Tracer instance.
        /// </summary>
        public static Tracer Tracer => InternalTracer;
    }
}
