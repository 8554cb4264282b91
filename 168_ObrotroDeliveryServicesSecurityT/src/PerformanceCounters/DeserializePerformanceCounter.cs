using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.PerformanceCounters
{
    /// <summary>
    /// Class to record the count and average rate of deserialization of a SAML token.
    /// </summary>
    public class DeserializePerformanceCounter : AverageRateTotalCounterStopWatch
    {
        /// <summary>
        /// Name of the counter
        /// </summary>
        public const string DecryptionCounterName = "Token Deserialization";

        /// <summary>
        /// Initializes a new instance of a <see cref="DeserializePerformanceCounter"/> class.
        /// </summary>
        /// <param name="startWatch">Indicates whether or not to start the stopwatch. Set to true
        /// to start tracking the time space immediately</param>
        public DeserializePerformanceCounter(bool startWatch) : base(Constants.Category, DecryptionCounterName, startWatch) { }

        #region Methods and Properties

        /// <summary>
        /// Create new custom counter creation data to create custom counters
        /// </summary>
        /// <returns>Array of custom counter creation data that is to be used for creating custom counters</returns>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            // The counter name must match the one passed to the base constructor, or the installed
            // counter will not be found at run time.
            return CreateCounterCreationData(DecryptionCounterName);
        }
        #endregion
    }
}
