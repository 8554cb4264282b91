/*
 * Defines the timing counter named by ListConvertResources in the controller's category.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters
{
    public class ConvertResourcesCounter : AverageRateTotalCounterStopWatch
    {
        public ConvertResourcesCounter()
            : base(CounterConstants.Category, CounterConstants.ListConvertResources, true)
        {
        }

        /// <summary>
        /// Uses the same constant as the constructor, so the counter the installer creates matches
        /// the one this class names.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(CounterConstants.ListConvertResources);
        }
    }
}
