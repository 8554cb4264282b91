/*
 * Ties a stopwatch-based counter to the find-all-resources name and supplies the creation data the
 * installer registers for it.
 */
#region

using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

#endregion

namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    public class FindAllResourcesCounter : AverageRateTotalCounterStopWatch
    {
        public FindAllResourcesCounter()
            : base(PerformanceCounterConstants.Category, PerformanceCounterConstants.FindAllResourcesCounterName, true)
        {
        }

        /// <summary>
        /// Builds the data from the constant the constructor uses, so the installed counter is the
        /// one instances write to.
        /// </summary>
        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(PerformanceCounterConstants.FindAllResourcesCounterName);
        }
    }
}
