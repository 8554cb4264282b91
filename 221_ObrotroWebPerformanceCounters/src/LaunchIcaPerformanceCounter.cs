/*
 * Measures "Get Ica file" requests as an average-rate-and-total stopwatch counter in the shared
 * installer category.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.Web.PerformanceCounters
{
    public class LaunchIcaPerformanceCounter : AverageRateTotalCounterStopWatch
    {
        private const string ThisCounterName = "Get Ica file";

        public LaunchIcaPerformanceCounter()
            : base(PerformanceCountersInstaller.Category, "Get Ica file", true)
        {
        }

        /// <summary>
        /// Hides the base version so the installer gets data named for this counter.
        /// </summary>
        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return AverageRateTotalCounterStopWatch.CreateCounterCreationData(ThisCounterName);
        }
    }
}
