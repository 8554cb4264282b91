namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics
{
    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters;

    /// <summary>
    /// Performance counters for change passwords.
    /// </summary>
    public class ChangePasswordCounter : AverageRateTotalCounterStopWatch
    {
        /// <summary>
        /// The change password counter name.
        /// </summary>
        public const string ChangePasswordCounterName = "Change Password";

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordCounter"/> class.
        /// </summary>
        public ChangePasswordCounter()
            : base("Obrotro Delegated Explicit Authentication", ChangePasswordCounterName, true)
        {
        }

        /// <summary>
        /// Create counters for change passwords
        /// </summary>
        /// <returns>An array of <see cref="CounterCreationData"/></returns>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            // Builds the counter definitions that the installer registers under this counter's
            // name.
            return AverageRateTotalCounterStopWatch.CreateCounterCreationData(ChangePasswordCounterName);
        }
    }
}
