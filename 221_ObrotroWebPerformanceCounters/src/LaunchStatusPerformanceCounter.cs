/*
 * Measures "Get launch status" calls as an average-rate-and-total stopwatch counter that the
 * installer registers under its category.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.Web.PerformanceCounters
{
    public class LaunchStatusPerformanceCounter : AverageRateTotalCounterStopWatch
    {
        private const string ThisCounterName = "Get launch status";

        /// <summary>
        /// Keep this literal equal to ThisCounterName, from which the installer's counter data is
        /// built.
        /// </summary>
        public LaunchStatusPerformanceCounter()
            : base(PerformanceCountersInstaller.Category, "Get launch status", true)
        {
        }

        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return AverageRateTotalCounterStopWatch.CreateCounterCreationData(ThisCounterName);
        }
    }
}
