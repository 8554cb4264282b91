using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Kerberos.Delegated.Server
{
    /// <summary>
    /// Installer for Delegated Kerberos Authentication counters so that they can be registered with the OS
    /// </summary>
    [RunInstaller(true)]
    public class PerformanceCountersInstaller : Installer
    {
        /// <summary>
        /// Creates the counter instance and sets up metadata.
        /// </summary>
        public PerformanceCountersInstaller()
        {
            // The category name must equal the one used by DelegatedKerberosAuthenticateCounter,
            // or the counter will not find its registered category.
            PerformanceCounterInstaller installer = new PerformanceCounterInstaller
            {
                CategoryName = Diagnostics.Constants.Category,
                CategoryHelp = Diagnostics.Constants.Category,
                CategoryType = PerformanceCounterCategoryType.SingleInstance
            };

            // Counters added here must match the names the counter class writes to at run time.
            installer.Counters.AddRange(Diagnostics.DelegatedKerberosAuthenticateCounter.CreateCounterCreationData());

            Installers.Add(installer);
        }
    }
}
