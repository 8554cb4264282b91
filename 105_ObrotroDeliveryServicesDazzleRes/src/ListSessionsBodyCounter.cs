/*
 * Defines the timing counter for the whole body of the session list, named by the
 * ListSessionsBodyCounter constant.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters
{
    public class ListSessionsBodyCounter : AverageRateTotalCounterStopWatch
    {
        public ListSessionsBodyCounter()
            : base(CounterConstants.Category, CounterConstants.ListSessionsBodyCounter, true)
        {
            
        }

        /// <summary>
        /// Passes the constructor's constant, so the counter the installer registers carries the
        /// name this class uses.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(CounterConstants.ListSessionsBodyCounter);
        }
    }
}
