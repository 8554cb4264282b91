/*
 * Binds a counter to the find-resource-by-id name in the shared category and hands the installer
 * matching creation data.
 */
#region

using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

#endregion

namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    /// <summary>
    /// Times finding one resource by id.
    /// </summary>
    public class FindResourceByIdCounter : AverageRateTotalCounterStopWatch
    {
        public FindResourceByIdCounter()
            : base(PerformanceCounterConstants.Category,
                   PerformanceCounterConstants.FindResourceByIdCounterName, true)
        {
        }

        /// <summary>
        /// Reads the constructor's name constant, so the installed counter is the one an instance
        /// writes.
        /// </summary>
        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(PerformanceCounterConstants.FindResourceByIdCounterName);
        }
    }
}
