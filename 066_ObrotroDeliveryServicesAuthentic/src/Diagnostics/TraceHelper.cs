using Obrotro.DeliveryServices.Diagnostics;


namespace Obrotro.DeliveryServices.Authentication.IntegratedWindows.Diagnostics
{
	/// <summary>
	/// Helper Class for setting up tracing in the authentication service
	/// </summary>
	public static class TraceHelper
	{
		/// <summary>
		/// Integrated Windows Authentication Tracer Name
		/// </summary>
		public static readonly string IntegratedWindowsAuthtracerName = TracerManager.OBROTRO_PREFIX + "IntegratedWindowsAuth";
		/// <summary>
		/// This is assigned once in the static constructor, so every caller shares the same tracer,
		/// named with the OBROTRO prefix.
		/// </summary>
		private static readonly Tracer InternalTracer;

		static TraceHelper()
		{
			InternalTracer = TracerManager.GetTracer(IntegratedWindowsAuthtracerName);
		}

		/// <summary>
		/// Gets the Tracer, this property is the entrypoint for all trace code in the authentication service.
		/// </summary>
		public static Tracer Tracer
		{
			// The tracer is returned as it is, and this property never creates one.
			get
			{
				return InternalTracer;
			}
		}

	}
}
