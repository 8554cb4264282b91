/*
 * Creates one shared Tracer named with the TracerManager prefix plus
 * "ConfigurationReplication.PowerShell". The reader and writer log through it via the static
 * Tracer property.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers
{
    public class ConfigurationReplicationPowerShellTracer
    {
        internal static readonly string RegistrationManagerTracerName = TracerManager.OBROTRO_PREFIX + "ConfigurationReplication.PowerShell";
        private static readonly Tracer tracer = TracerManager.GetTracer(RegistrationManagerTracerName);
        
        public static Tracer Tracer
        {
            get
            {
                return tracer;
            }
        }
    }
}
