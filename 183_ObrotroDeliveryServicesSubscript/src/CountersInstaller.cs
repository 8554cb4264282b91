using Obrotro.DeliveryServices.PerformanceCounters;
using System.ComponentModel;
using System.Diagnostics;
using System.Configuration.Install;

namespace Obrotro.DeliveryServices.SubscriptionsStoreService.PerformanceCounters
{
    /// <summary>
    /// Installs SubscriptionStoreServices's performance counter category
    /// </summary>
    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CountersInstaller" /> class.
        /// </summary>
        public CountersInstaller()
        {
            // This runs only at install time. Recording values fails unless the category was
            // installed first.
            this.Installers.Add(CreatePerformanceCountersInstaller());
        }

        /// <summary>
        /// Creates the performance counters installer.
        /// </summary>
        private static PerformanceCounterInstaller CreatePerformanceCountersInstaller()
        {
            // MultiInstance is required because each store writes its own instance of the same
            // counter. The help text reuses the category name.
            var installer = new PerformanceCounterInstaller
                {
                    CategoryName = CounterConstants.Category,
                    CategoryHelp = CounterConstants.Category,
                    CategoryType = PerformanceCounterCategoryType.MultiInstance
                };
            // The counter definitions come from SubscriptionsCounter, so the installed names match
            // the ones it opens at runtime under CounterConstants.Category.
            installer.Counters.AddRange(SubscriptionsCounter.CreateCounterCreationData());
            return installer;
        }
    }
}
