/*
 * Gives the find-session-by-id operation its own counter in the shared category, with creation
 * data the installer adds.
 */
#region

using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

#endregion

namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    public class FindSessionByIdCounter : AverageRateTotalCounterStopWatch
    {
        public FindSessionByIdCounter()
            : base(PerformanceCounterConstants.Category, PerformanceCounterConstants.FindSessionByIdCounterName, true)
        {
        }

        /// <summary>
        /// This method and the constructor read one constant, which keeps the two names in step.
        /// </summary>
        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(PerformanceCounterConstants.FindSessionByIdCounterName);
        }
    }
}
