/*
 * Holds the one tracer that every Configuration Replication helper writes to. Its name is built
 * once from TracerManager's prefix plus "ConfigurationReplication", and the tracer is exposed
 * through a read-only static property.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Helpers
{
    using Obrotro.DeliveryServices.Diagnostics;
    using System.Runtime.CompilerServices;

    public class ConfigurationReplicationTracer
    {
        internal static readonly string RegistrationManagerTracerName;
        private static readonly Tracer tracer;

        /// <summary>
        /// Runs once before the class is first used, assigning the name before GetTracer needs it.
        /// </summary>
        static ConfigurationReplicationTracer()
        {
            RegistrationManagerTracerName = TracerManager.OBROTRO_PREFIX + "ConfigurationReplication";
            tracer = TracerManager.GetTracer(RegistrationManagerTracerName);
        }

        public static Tracer Tracer
        {
            get
            {
                return tracer;
            }
        }
    }
}
