/*
 * Times controller actions with a stopwatch-based counter in a fixed category and counter name per
 * instance, and builds the creation data for registering that counter.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.Mvc.PerformanceCounters
{
    public class ControllerActionPerformanceCounter : AverageRateTotalCounterStopWatch
    {
        private const string ControllerAction = "Controller Action";

        /// <summary>
        /// The counter name passed here matches ControllerAction, the name used when building the
        /// creation data below.
        /// </summary>
        public ControllerActionPerformanceCounter(string instanceName)
        : base("Obrotro Delivery Services Web Application", "Controller Action", instanceName, true)
        {
            
        }

        public static CounterCreationData[] CreateCounterCreationData()
        {
            return AveragingRateTotalCounter.CreateCounterCreationData(ControllerAction);
        }
    }
}
