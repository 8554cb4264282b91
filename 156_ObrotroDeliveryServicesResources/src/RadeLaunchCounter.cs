/*
 * Times Rade launches in the shared category, using the stopwatch-based base with the Rade launch
 * name.
 */
#region

using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

#endregion

namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    public class RadeLaunchCounter : AverageRateTotalCounterStopWatch
    {
        public RadeLaunchCounter()
            : base(PerformanceCounterConstants.Category, PerformanceCounterConstants.RadeLaunchCounterName, true)
        {
        }

        /// <summary>
        /// Uses that name too, so the installer registers the counter this class opens.
        /// </summary>
        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(PerformanceCounterConstants.RadeLaunchCounterName);
        }
    }
}
