using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    /// <summary>
    /// Four counters named after one base name: "&lt;base&gt; Total", "&lt;base&gt; per second",
    /// "&lt;base&gt; Average Duration" and its base counter.
    /// </summary>
    public class AveragingRateTotalCounter : CounterInstanceBase
    {
        private const string TotalSuffix = " Total";
        private const string RateSuffix = " per second";
        private const string AverageSuffix = " Average Duration";
        private const string AverageBaseSuffix = " Average Duration Base";

        private readonly PerformanceCounter total;
        private readonly PerformanceCounter rate;
        private readonly PerformanceCounter average;
        private readonly PerformanceCounter averageBase;

        public AveragingRateTotalCounter(string categoryName, string counterBaseName)
            : this(categoryName, counterBaseName, null)
        {
        }

        public AveragingRateTotalCounter(string categoryName, string counterBaseName, string instanceName)
            : base(categoryName, instanceName)
        {
            total = OpenCounter(counterBaseName + TotalSuffix);
            rate = OpenCounter(counterBaseName + RateSuffix);
            average = OpenCounter(counterBaseName + AverageSuffix);
            averageBase = OpenCounter(counterBaseName + AverageBaseSuffix);
        }

        /// <summary>
        /// The counters to install for one base name; the average's base counter follows the
        /// average, as a category requires.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData(string counterBaseName)
        {
            return new[]
                   {
                       new CounterCreationData(counterBaseName + TotalSuffix, counterBaseName + ": operations in all", PerformanceCounterType.NumberOfItems64),
                       new CounterCreationData(counterBaseName + RateSuffix, counterBaseName + ": operations per second", PerformanceCounterType.RateOfCountsPerSecond64),
                       new CounterCreationData(counterBaseName + AverageSuffix, counterBaseName + ": average duration", PerformanceCounterType.AverageTimer32),
                       new CounterCreationData(counterBaseName + AverageBaseSuffix, counterBaseName + ": average duration base", PerformanceCounterType.AverageBase)
                   };
        }

        /// <summary>
        /// Counts one operation that took the given time.
        /// </summary>
        public virtual void RecordDuration(TimeSpan duration)
        {
            total?.Increment();
            rate?.Increment();
            // An average timer adds up ticks of the high-resolution clock.
            average?.IncrementBy(duration.Ticks * Stopwatch.Frequency / TimeSpan.TicksPerSecond);
            averageBase?.Increment();
        }

        public void SetTotalItems(long value)
        {
            if (total != null)
            {
                total.RawValue = value;
            }
        }
    }
}
