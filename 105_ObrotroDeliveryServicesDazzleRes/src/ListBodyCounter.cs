/*
 * Defines the timing counter for the whole list body, named by the ListBodyCounter constant.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters
{
    public class ListBodyCounter : AverageRateTotalCounterStopWatch
    {
        public ListBodyCounter()
            : base(CounterConstants.Category, CounterConstants.ListBodyCounter, true)
        {
        }

        /// <summary>
        /// Passes the same constant as the constructor, so the installed counter and this class
        /// agree on the name.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(CounterConstants.ListBodyCounter);
        }
    }
}
