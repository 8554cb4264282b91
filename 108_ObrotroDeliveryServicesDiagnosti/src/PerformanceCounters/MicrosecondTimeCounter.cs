/*
 * Publishes a duration as the raw value of a 64-bit counter in microseconds. The counter has no
 * instance name. The creation data describes the counter for installing its category.
 */
using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    public class MicrosecondTimeCounter : CounterInstanceBase
    {
        private readonly PerformanceCounter counter;

        public MicrosecondTimeCounter(string categoryName, string counterName)
            : base(categoryName, null)
        {
            // Stays null when the category or the counter is not installed.
            counter = OpenCounter(counterName);
        }

        public static CounterCreationData[] CreateCounterCreationData(string counterName)
        {
            return new[] { new CounterCreationData(counterName, counterName + " (microseconds)", PerformanceCounterType.NumberOfItems64) };
        }

        /// <summary>
        /// Replaces the value rather than adding to it, so the counter shows the last duration.
        /// E.g. 2.5 ms is 25,000 ticks, shown as 2,500.
        /// </summary>
        public void SetDuration(TimeSpan duration)
        {
            if (counter != null)
            {
                // A tick is a tenth of a microsecond.
                counter.RawValue = duration.Ticks / 10;
            }
        }
    }
}
