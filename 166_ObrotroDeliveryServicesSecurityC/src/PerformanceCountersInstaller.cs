/*
 * Installs the single-instance "Obrotro Delegated Directory Claim Factory" performance counter
 * category with the counters from DelegatedDirectoryClaimCounter. RunInstaller(true) lets standard
 * installer tools find this class, and the category name must match the one the counter uses at
 * run time.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server
{
    /// <summary>
    ///   Creates the performance counters
    /// </summary>
    [RunInstaller(true)]
    public class PerformanceCountersInstaller : Installer
    {
        public PerformanceCountersInstaller()
        {
            var counters = new PerformanceCounterInstaller
                               {
                                   CategoryName = "Obrotro Delegated Directory Claim Factory",
                                   CategoryHelp = "Obrotro Delegated Directory Claim Factory",
                                   CategoryType = PerformanceCounterCategoryType.SingleInstance
                               };
            // The counter definitions come from the counter class, so installing them here adds no
            // separate list of counter names to keep in sync.
            counters.Counters.AddRange(DelegatedDirectoryClaimCounter.CreateCounterCreationData());
            Installers.Add(counters);
        }
    }
}
