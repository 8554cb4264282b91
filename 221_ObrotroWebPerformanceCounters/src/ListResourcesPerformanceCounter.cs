/*
 * Measures "List resources" calls as an average-rate-and-total stopwatch counter, and builds that
 * counter's installer data from its name constant.
 */
using Obrotro.DeliveryServices.PerformanceCounters;
using System.Diagnostics;

namespace Obrotro.Web.PerformanceCounters
{
    public class ListResourcesPerformanceCounter : AverageRateTotalCounterStopWatch
    {
        private const string ThisCounterName = "List resources";

        public ListResourcesPerformanceCounter()
            : base(PerformanceCountersInstaller.Category, "List resources", true)
        {

        }

        /// <summary>
        /// Static, so the installer can call it without creating an instance.
        /// </summary>
        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return AverageRateTotalCounterStopWatch.CreateCounterCreationData(ThisCounterName);
        }
    }
}
