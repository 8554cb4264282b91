namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.Helpers
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// A static class wrapping the tracer used by assemblies in here
    /// </summary>
    public static class Saml11Tracer
    {
        /// <summary>
        /// The tracer full name.
        /// </summary>
        public static readonly string Saml11TracerName;

        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly Tracer tracer;

        #region Construction

        /// <summary>
        /// Initializes static members of the <see cref="Saml11Tracer" /> class.
        /// </summary>
        static Saml11Tracer()
        {
            // Built once in the static constructor, so every caller in this assembly shares a
            // single tracer instance.
            Saml11TracerName = TracerManager.OBROTRO_PREFIX + "Saml11";
            tracer = TracerManager.GetTracer(Saml11TracerName);
        }

        #endregion

        #region Methods and properties

        /// <summary>
        /// Gets the tracer.
        /// </summary>
        public static Tracer Tracer
        {
            get
            {
                return tracer;
            }
        }
        #endregion
    }
}
