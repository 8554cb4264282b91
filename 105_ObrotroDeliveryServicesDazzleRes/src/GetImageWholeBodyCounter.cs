/*
 * Defines the timing counter for whole image responses, named by the ResourceImageCounter constant
 * in the controller's category.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters
{
    public class GetImageWholeBodyCounter : AverageRateTotalCounterStopWatch
    {
        public GetImageWholeBodyCounter()
            : base(CounterConstants.Category, CounterConstants.ResourceImageCounter, true)
        {
            
        }

        /// <summary>
        /// Gives the installer creation data under the same name the constructor passes to its
        /// base.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(CounterConstants.ResourceImageCounter);
        }
    }
}
