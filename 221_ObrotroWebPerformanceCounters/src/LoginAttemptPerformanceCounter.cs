/*
 * Measures login attempts as an average-rate-and-total stopwatch counter in the "Obrotro Receiver
 * for Web" category.
 */
using Obrotro.DeliveryServices.PerformanceCounters;
using System.Diagnostics;

namespace Obrotro.Web.PerformanceCounters
{
    public class LoginAttemptPerformanceCounter : AverageRateTotalCounterStopWatch
    {
        private const string ThisCounterName = "Login attempts";

        /// <summary>
        /// The category comes from the installer, so this counter and its registered data share it.
        /// </summary>
        public LoginAttemptPerformanceCounter()
            : base(PerformanceCountersInstaller.Category, "Login attempts", true)
        {

        }

        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return AverageRateTotalCounterStopWatch.CreateCounterCreationData(ThisCounterName);
        }
    }
}
