/*
 * Defines the timing counter for the whole list body without auto-provisioning, named by the
 * ListWithoutAutoProvisionBodyCounter constant in the controller's category.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters
{
    public class ListWithoutAutoProvisionBodyCounter : AverageRateTotalCounterStopWatch
    {
        public ListWithoutAutoProvisionBodyCounter()
            : base(CounterConstants.Category, CounterConstants.ListWithoutAutoProvisionBodyCounter, true)
        {
        }

        /// <summary>
        /// Uses the constructor's constant, so the installer registers the counter under the name
        /// this class uses.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(CounterConstants.ListWithoutAutoProvisionBodyCounter);
        }
    }
}
