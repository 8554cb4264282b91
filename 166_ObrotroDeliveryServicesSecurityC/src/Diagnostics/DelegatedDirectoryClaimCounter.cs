/*
 * Defines the "Create Claim" counter in the "Obrotro Delegated Directory Claim Factory" category;
 * each CreateDirectoryClaim call creates one in a using block, and the installer registers its
 * counter data.
 */
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Diagnostics
{
    /// <summary>
    ///   The internal total counter for Claims created
    /// </summary>
    public class DelegatedDirectoryClaimCounter : PerformanceCounters.AverageRateTotalCounterStopWatch
    {
        public const string DirectoryClaimCounterName = "Create Claim";
        
        /// <summary>
        /// The category string must match the CategoryName in PerformanceCountersInstaller, or the
        /// counter refers to a category that was never installed.
        /// </summary>
        public DelegatedDirectoryClaimCounter() : base("Obrotro Delegated Directory Claim Factory", DirectoryClaimCounterName, true)
        {
        }

        /// <summary>
        /// Hides the base static method so that callers get creation data for this counter's name.
        /// </summary>
        public static new CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(DirectoryClaimCounterName);
        }
    }
}
