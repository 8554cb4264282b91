/*
 * Times ICA launches through the stopwatch-based base class, using the shared category and the ICA
 * launch name.
 */
#region

using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

#endregion

namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    public class IcaLaunchCounter : AverageRateTotalCounterStopWatch
    {
        public IcaLaunchCounter()
            : base(PerformanceCounterConstants.Category, PerformanceCounterConstants.IcaLaunchCounterName, true)
        {
        }

        /// <summary>
        /// Supplies the installer with data built from that same name.
        /// </summary>
        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(PerformanceCounterConstants.IcaLaunchCounterName);
        }
    }
}
