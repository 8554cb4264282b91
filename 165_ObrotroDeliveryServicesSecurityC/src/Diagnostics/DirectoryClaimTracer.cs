using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics
{
    /// <summary>
    /// Initializes the tracers for claims specialization directory
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public static class DirectoryClaimTracer
    {
        /// <summary>
        /// The tracer name of diagnostic logging
        /// </summary>
        public static readonly string DirectoryClaimTracerName = TracerManager.OBROTRO_PREFIX + "ClaimSpecializations.Directory";
        /// <summary>
        /// Resolved once when the type is first used; every caller shares this one tracer.
        /// </summary>
        private static readonly Obrotro.DeliveryServices.Diagnostics.Tracer InternalTracer = TracerManager.GetTracer(DirectoryClaimTracerName);

        /// <summary>
        /// Gets the Claim specializations trace for directory messaging
        /// </summary>
        public static Obrotro.DeliveryServices.Diagnostics.Tracer Tracer
        {
            get
            {
                return InternalTracer;
            }
        }
    }
}
