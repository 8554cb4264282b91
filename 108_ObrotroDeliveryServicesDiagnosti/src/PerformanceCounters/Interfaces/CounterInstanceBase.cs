using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.PerformanceCounters.Interfaces
{
    /// <summary>
    /// Opens the named counters of one category and instance. A category that is not installed
    /// leaves the counters closed: recording then does nothing, and the request being measured
    /// goes on.
    /// </summary>
    public abstract class CounterInstanceBase : IDisposable
    {
        /// <summary>
        /// Longest instance name a counter accepts.
        /// </summary>
        public const int MaxInstanceNameLength = 127;

        private readonly List<PerformanceCounter> counters = new List<PerformanceCounter>();

        protected CounterInstanceBase(string categoryName, string instanceName)
        {
            CategoryName = categoryName;
            InstanceName = instanceName ?? string.Empty;
        }

        public string CategoryName { get; private set; }

        public string InstanceName { get; private set; }

        /// <summary>
        /// Replaces the characters that counter instance names may not hold ("(" and ")" become
        /// "[" and "]", "#", "\" and "/" become "_") and cuts the name to the longest allowed.
        /// </summary>
        public static string MakeSafeInstanceName(string instanceName)
        {
            if (string.IsNullOrEmpty(instanceName))
            {
                return instanceName;
            }

            var safe = instanceName.Replace('(', '[').Replace(')', ']').Replace('#', '_').Replace('\\', '_').Replace('/', '_');
            return safe.Length > MaxInstanceNameLength ? safe.Substring(0, MaxInstanceNameLength) : safe;
        }

        /// <summary>
        /// Opens a writable counter of this category and instance; null when the category or the
        /// counter is not installed, or the platform has no performance counters.
        /// </summary>
        protected PerformanceCounter OpenCounter(string counterName)
        {
            try
            {
                // Mono opens a counter that is not installed and fails only when it is updated.
                if (!PerformanceCounterCategory.CounterExists(counterName, CategoryName))
                {
                    throw new InvalidOperationException("The counter is not installed.");
                }

                var counter = new PerformanceCounter(CategoryName, counterName, InstanceName, false);
                counters.Add(counter);
                return counter;
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is PlatformNotSupportedException)
            {
                Trace.WriteLine(string.Format("Performance counter '{0}\\{1}' is not installed: {2}", CategoryName, counterName, ex.Message));
                return null;
            }
        }

        public virtual void Dispose()
        {
            counters.ForEach(counter => counter.Dispose());
            counters.Clear();
        }
    }
}
