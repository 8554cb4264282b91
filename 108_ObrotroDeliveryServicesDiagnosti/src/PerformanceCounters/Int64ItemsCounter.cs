/*
 * Wraps one 64-bit item-count performance counter, opened by name in a category and an optional
 * instance. Callers can overwrite the counter's value or add one to it.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    public class Int64ItemsCounter : CounterInstanceBase
    {
        private readonly PerformanceCounter counter;

        public Int64ItemsCounter(string categoryName, string counterName)
            : this(categoryName, counterName, null)
        {
        }

        public Int64ItemsCounter(string categoryName, string counterName, string instanceName)
            : base(categoryName, instanceName)
        {
            counter = OpenCounter(counterName);
        }

        public static CounterCreationData[] CreateCounterCreationData(string counterName)
        {
            // The counter's name is also used as its help text.
            return new[] { new CounterCreationData(counterName, counterName, PerformanceCounterType.NumberOfItems64) };
        }

        public void SetValue(long value)
        {
            // When the counter is null, both SetValue and Increment do nothing.
            if (counter != null)
            {
                // RawValue replaces the count outright, whereas Increment adds one.
                counter.RawValue = value;
            }
        }

        public void Increment()
        {
            counter?.Increment();
        }
    }
}
