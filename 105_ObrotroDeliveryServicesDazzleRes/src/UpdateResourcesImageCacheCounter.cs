/*
 * Defines the timing counter for updates to the resources image cache, named by the
 * UpdateResourcesImageCacheCounter constant in the controller's category.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters
{
    public class UpdateResourcesImageCacheCounter : AverageRateTotalCounterStopWatch
    {
        public UpdateResourcesImageCacheCounter()
            : base(CounterConstants.Category, CounterConstants.UpdateResourcesImageCacheCounter, true)
        {
        }

        /// <summary>
        /// Passes the same constant as the constructor, keeping the installed counter name and this
        /// class's counter name identical.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(CounterConstants.UpdateResourcesImageCacheCounter);
        }
    }
}
