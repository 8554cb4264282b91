using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.DataContainer
{
    /// <summary>
    /// Holds the data container's tracer, named with the shared prefix followed by DataContainer.
    /// </summary>
    public static class TraceHelper
    {
        private static readonly Tracer tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "DataContainer");

        public static Tracer Tracer
        {
            get { return tracer; }
        }
    }
}
