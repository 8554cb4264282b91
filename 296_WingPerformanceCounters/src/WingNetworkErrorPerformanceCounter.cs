/*
 * Counts network traffic errors in a shared performance counter category and records each one
 * under two instances at once. The public wrapper opens one internal counter under the requesting
 * application's instance and one under the server's, and disposing the wrapper disposes both. The
 * internal class ties the base counter type to this category and counter name, and it supplies
 * this counter's creation data to the installer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace WingPerformanceCounters
{
	public class WingNetworkErrorPerformanceCounter : IDisposable
	{
		private readonly List<WingNetworkErrorPerformanceCounterIternal> counters = new List<WingNetworkErrorPerformanceCounterIternal>();

		public WingNetworkErrorPerformanceCounter(string requestingApp, string server)
		{
			counters.Add(new WingNetworkErrorPerformanceCounterIternal(requestingApp));
			// The list order is also the disposal order: the application instance first, then the
			// server instance.
			counters.Add(new WingNetworkErrorPerformanceCounterIternal(server));
		}

		public void Dispose()
		{
			foreach (var counter in counters)
			{
				counter.Dispose();
			}
		}
	}

	internal class WingNetworkErrorPerformanceCounterIternal : AverageRateTotalCounterStopWatch
	{
		public const string Category = "Obrotro Xml Service Communication";

		private const string ThisCounterName = "Network Traffic Errors";

		public WingNetworkErrorPerformanceCounterIternal() : base(Category, ThisCounterName, true) {}

		/// <summary>
		/// The instance name must match a name used at run time, because the category is installed
		/// as multi-instance.
		/// </summary>
		public WingNetworkErrorPerformanceCounterIternal(string instanceName) : base(Category, ThisCounterName, instanceName, true) {}

		/// <summary>
		/// Hides the base class's static method so the installer gets definitions built for this
		/// counter's own name.
		/// </summary>
		public new static CounterCreationData[] CreateCounterCreationData()
		{
			return AverageRateTotalCounterStopWatch.CreateCounterCreationData(ThisCounterName);
		}
	}
}
