/*
 * Creates one named tracer for the Generic Applications code when the class is first used and
 * hands it out through the Tracer property. The manager and the image reader cache it in static
 * fields of their own.
 */
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.GenericApplications
{
    public static class TraceHelper
    {
        public static readonly string GenericApplicationsTracerName = TracerManager.OBROTRO_PREFIX + "GenericApplications";

        [SuppressMessage("Microsoft.Design", "CA1065", Justification = "The tracer should not depend upon the delivery groups")]
        private static readonly Tracer GenericApplicationsTracer = TracerManager.GetTracer(GenericApplicationsTracerName);

        /// <summary>
        /// Tracer for GenericApplications
        /// </summary>
        public static Tracer Tracer
        {
            get
            {
                return GenericApplicationsTracer;
            }
        }
    }
}
