using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.Kerberos.Delegated.Server.Diagnostics
{
    /// <summary>
    /// Measures time taken to authenticate for the Delegated Kerberos Authentication Service.
    /// </summary>
    public class DelegatedKerberosAuthenticateCounter : AverageRateTotalCounterStopWatch
    {
        /// <summary>
        /// Performance counter name measuring Authenticate
        /// </summary>
        public const string AuthenticationCounterName = "Authenticate";

        /// <summary>
        /// Constructor. Defaults category name to "Obrotro Delegated Kerberos Authentication"
        /// </summary>
        public DelegatedKerberosAuthenticateCounter() : base("Obrotro Delegated Kerberos Authentication",
            AuthenticationCounterName, true)
        {
        }

        /// <summary>
        /// Create an array containing the CounterCreationData contained in this object.
        /// </summary>
        /// <returns>Array filled in with contained CounterCreationData</returns>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            // Builds creation data for the single "Authenticate" counter; the installer registers
            // whatever this returns.
            return CreateCounterCreationData(AuthenticationCounterName);
        }
    }
}
