using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Helpers
{
    /// <summary>
    /// Holds the WCF configuration's tracer, named with the shared prefix followed by WcfConfiguration.
    /// </summary>
    public static class WcfConfigurationTracer
    {
        private static readonly Tracer tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "WcfConfiguration");

        public static Tracer Tracer
        {
            get { return tracer; }
        }
    }
}
