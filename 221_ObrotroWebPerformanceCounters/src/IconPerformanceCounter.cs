/*
 * Measures "Get icon" calls as an average-rate-and-total stopwatch counter, and supplies the
 * creation data the installer registers for it.
 */
using Obrotro.DeliveryServices.PerformanceCounters;
using System.Diagnostics;

namespace Obrotro.Web.PerformanceCounters
{
    public class IconPerformanceCounter : AverageRateTotalCounterStopWatch
    {
        private const string ThisCounterName = "Get icon";

        /// <summary>
        /// This literal must match ThisCounterName, the name the installer registers.
        /// </summary>
        public IconPerformanceCounter()
            : base(PerformanceCountersInstaller.Category, "Get icon", true)
        {
        }

        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return AverageRateTotalCounterStopWatch.CreateCounterCreationData(ThisCounterName);
        }
    }
}
