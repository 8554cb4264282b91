/*
 * When run by the installer tool, registers a single-instance performance counter category named
 * by Constants.Category. The category holds the definitions from both the authenticate and
 * change-password counters, so those counter classes must use the same category name at runtime.
 */
namespace Obrotro.DeliveryServices.Explicit.Delegated.Server
{
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Diagnostics;

    using Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics;

    [RunInstaller(true)]
    public class PerformanceCountersInstaller : Installer
    {
        public PerformanceCountersInstaller()
        {
            var pcInstaller = new PerformanceCounterInstaller
                {
                    CategoryName = Constants.Category,
                    CategoryHelp = Constants.Category,
                    CategoryType = PerformanceCounterCategoryType.SingleInstance
                };

            // Both definition sets go into one category, so the counter names "Authenticate" and
            // "Change Password" must stay distinct.
            pcInstaller.Counters.AddRange(DelegatedExplicitAuthenticateCounter.CreateCounterCreationData());
            pcInstaller.Counters.AddRange(ChangePasswordCounter.CreateCounterCreationData());
            this.Installers.Add(pcInstaller);
        }
    }
}
