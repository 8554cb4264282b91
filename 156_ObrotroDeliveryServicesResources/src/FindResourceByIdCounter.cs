#region

using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

#endregion

namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    /// <summary>
    /// Times finding one resource by id; the constant holding its name is the plural-named
    /// FindResourcesByIdCounterName.
    /// </summary>
    public class FindResourceByIdCounter : AverageRateTotalCounterStopWatch
    {
        public FindResourceByIdCounter()
            : base(PerformanceCounterConstants.Category,
                   PerformanceCounterConstants.FindResourcesByIdCounterName, true)
        {
        }

        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(PerformanceCounterConstants.FindResourcesByIdCounterName);
        }
    }
}
