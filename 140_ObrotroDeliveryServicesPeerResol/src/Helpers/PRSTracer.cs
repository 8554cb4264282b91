/*
 * Holds the one Tracer used by the peer resolver code. The static constructor builds the tracer's
 * name from TracerManager's prefix plus "PeerResolver" and fetches the tracer once, before either
 * static member is first used.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.PeerResolutionService.Helpers
{
    public static class PRSTracer
    {
        #region Statics
        internal static readonly string RegistrationManagerTracerName;

        private static readonly Tracer tracer;
        #endregion

        #region Constructors
        static PRSTracer()
        {
            RegistrationManagerTracerName = TracerManager.OBROTRO_PREFIX + "PeerResolver";
            tracer = TracerManager.GetTracer(RegistrationManagerTracerName);
        }
        #endregion

        #region Properties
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
