/*
 * Counts network traffic in the shared performance counter category and records each event under
 * both a requesting-application instance and a server instance. The public wrapper builds the two
 * internal counters and disposes both when it is disposed. The internal class holds the category
 * name that the installer reads, and it provides the creation data for the "Network Traffic"
 * counter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace WingPerformanceCounters
{
	public class WingNetworkPerformanceCounter : IDisposable
	{
		private readonly List<WingNetworkPerformanceCounterIternal> counters = new List<WingNetworkPerformanceCounterIternal>();

		public WingNetworkPerformanceCounter(string requestingApp, string server)
		{
			counters.Add(new WingNetworkPerformanceCounterIternal(requestingApp));
			// A second counter with the same name but a different instance, so that totals can be
			// viewed per application or per server.
			counters.Add(new WingNetworkPerformanceCounterIternal(server));
		}

		public void Dispose()
		{
			foreach (WingNetworkPerformanceCounterIternal counter in counters)
			{
				counter.Dispose();
			}
		}
	}

	internal class WingNetworkPerformanceCounterIternal : AverageRateTotalCounterStopWatch
	{
		/// <summary>
		/// The installer uses this field as the category name for both counter kinds, so changing
		/// it changes which category gets created.
		/// </summary>
		public static string Category = "Obrotro Xml Service Communication";

		private const string ThisCounterName = "Network Traffic";

		public WingNetworkPerformanceCounterIternal() : base(Category, ThisCounterName, true) {}

		public WingNetworkPerformanceCounterIternal(string instanceName) : base(Category, ThisCounterName, instanceName, true) {}

		/// <summary>
		/// Hides the base's static method of the same name and passes this counter's name, so the
		/// installer adds the traffic definitions.
		/// </summary>
		public new static CounterCreationData[] CreateCounterCreationData()
		{
			return AverageRateTotalCounterStopWatch.CreateCounterCreationData(ThisCounterName);
		}
	}
}
