namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Diagnostic tracer class for the claims specializations component 
    /// </summary>
    public static class ClaimsSpecializationsTracer
    {
        #region Static Fields

        /// <summary>
        /// This name is the tracer's name prefixed with TracerManager.OBROTRO_PREFIX; any trace
        /// configuration has to use the prefixed name.
        /// </summary>
        public static readonly string ClaimsSpecializationsTracerName = TracerManager.OBROTRO_PREFIX + "ClaimSpecializations";
        /// <summary>
        /// It is created once per AppDomain when the type is initialised and shared by all callers.
        /// </summary>
        private static readonly Tracer tracer = TracerManager.GetTracer(ClaimsSpecializationsTracerName);

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Claims Specializations tracer.
        /// </summary>
        public static Tracer Tracer
        {
            get { return tracer; }
        }

        #endregion
    }
}
