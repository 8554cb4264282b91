/*
 * Routes the proxy wrappers' trace messages to a single Tracer at error, information, verbose or
 * warning level, passing the format string and arguments through unchanged.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
	using System.ComponentModel;

	[Localizable(false)]
	public static class Logger
    {
        /// <summary>
        /// Created once, when the class is first used, and shared by every trace method; its name
        /// is the library prefix plus this component's suffix.
        /// </summary>
        private static readonly Tracer Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "ClusterService.ClientProxy");

        public static void TraceError(string msg, params object[] args)
        {
            Tracer.WriteError(msg, args);
        }

        public static void TraceInfo(string msg, params object[] args)
        {
            Tracer.WriteInformation(msg, args);
        }

        public static void TraceVerbose(string msg, params object[] args)
        {
            Tracer.WriteVerbose(msg, args);
        }

        public static void TraceWarning(string msg, params object[] args)
        {
            Tracer.WriteWarning(msg, args);
        }
    }
}
