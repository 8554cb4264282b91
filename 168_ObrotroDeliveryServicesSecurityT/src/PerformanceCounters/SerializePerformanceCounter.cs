using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.PerformanceCounters
{
    /// <summary>
    /// Class to record the count and average rate of serializations of a SAML token.
    /// </summary>
    public class SerializePerformanceCounter : AverageRateTotalCounterStopWatch
    {
        /// <summary>
        /// Name of the counter
        /// </summary>
        public const string EncryptionCounterName = "Token Serialization";

        /// <summary>
        /// Initializes a new instance of a <see cref="SerializePerformanceCounter"/> class.
        /// </summary>
        /// <param name="startWatch">Indicates whether or not to start the stopwatch. Set to true
        /// to start tracking the time space immediately</param>
        public SerializePerformanceCounter(bool startWatch) : base(Constants.Category, EncryptionCounterName, startWatch) { }

        #region Methods and Properties

        /// <summary>
        /// Create new custom counter creation data to create custom counters
        /// </summary>
        /// <returns>Array of custom counter creation data that is to be used for creating custom counters</returns>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            // Uses the same name as the constructor so that the installed counter and the one
            // updated at run time line up.
            return CreateCounterCreationData(EncryptionCounterName);
        }
        #endregion
    }
}
