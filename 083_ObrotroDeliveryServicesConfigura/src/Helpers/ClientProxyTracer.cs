using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Helpers
{
	/// <summary>
	/// A class defining the tracer for the ConfigurationReplication.ClientProxy dll.
	/// </summary>
	public class ClientProxyTracer
	{
        /// <summary>
        /// The name of the tracer used by the ConfigurationReplication.ClientProxy.
        /// </summary>
        internal static readonly string RegistrationManagerTracerName = TracerManager.OBROTRO_PREFIX + "ConfigurationReplication.ClientProxy";

        /// <summary>
        /// The tracer referring to the ConfigurationReplication.ClientProxy.
        /// </summary>
        private static readonly Tracer tracer = TracerManager.GetTracer(RegistrationManagerTracerName);

		/// <summary>
		/// Get tracer for the ConfigurationReplication.ClientProxy dll.
		/// </summary>
		public static Tracer Tracer
		{
			// The tracer is created once, when the type is first used, and then shared by all
			// callers.
			get
			{
				return tracer;
			}
		}

	}
}
