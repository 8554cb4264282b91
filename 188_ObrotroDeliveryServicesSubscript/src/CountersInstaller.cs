/*
 * Declares, for installer tooling that honours RunInstaller, a single-instance performance counter
 * category that uses its name as its help text and holds the three synchronisation counters. Each
 * counter's creation data comes from Int64ItemsCounter. The category is created or removed when
 * the nested counter installer runs.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.PerfCounters
{
    [System.ComponentModel.RunInstaller(true)]
    public class CountersInstaller : System.Configuration.Install.Installer
    {
        private readonly PerformanceCounterInstaller countersInstaller;

        public CountersInstaller()
        {
            countersInstaller = new PerformanceCounterInstaller
            {
                CategoryName = PerformanceCounterConstants.Category,
                CategoryHelp = PerformanceCounterConstants.Category,
                CategoryType = PerformanceCounterCategoryType.SingleInstance
            };

            countersInstaller.Counters.AddRange(Int64ItemsCounter.CreateCounterCreationData(PerformanceCounterConstants.SubscriptionsSynchronisingCounter));
            countersInstaller.Counters.AddRange(Int64ItemsCounter.CreateCounterCreationData(PerformanceCounterConstants.SubscriptionsFoundCounter));
            countersInstaller.Counters.AddRange(Int64ItemsCounter.CreateCounterCreationData(PerformanceCounterConstants.SubscriptionsSynchronisedCounter));

            // Nesting the counter installer under Installers makes it run during this installer's
            // install and uninstall steps.
            Installers.AddRange(new System.Configuration.Install.Installer[] { countersInstaller });
        }
    }
}
