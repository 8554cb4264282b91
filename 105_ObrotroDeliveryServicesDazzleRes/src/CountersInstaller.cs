/*
 * Registers the controller's performance counter category and its timing counters when the
 * assembly runs through an installer tool, which finds this class by its RunInstaller attribute.
 * The constructor builds one single-instance category installer, adds the creation data from each
 * counter class, and attaches it to this installer's collection.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters
{
    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        public CountersInstaller()
        {
            PerformanceCounterInstaller installer = new PerformanceCounterInstaller
            {
                    CategoryName = CounterConstants.Category,
                    CategoryHelp = CounterConstants.Category,
                    CategoryType = PerformanceCounterCategoryType.SingleInstance
                 };

            // Each counter class needs its own line here; one left out is not created in the
            // category at install time.
            installer.Counters.AddRange(ListBodyCounter.CreateCounterCreationData());
            installer.Counters.AddRange(ListWithoutAutoProvisionBodyCounter.CreateCounterCreationData());
            installer.Counters.AddRange(ConvertResourcesCounter.CreateCounterCreationData());
            installer.Counters.AddRange(ConvertAtomFeedCounter.CreateCounterCreationData());
            installer.Counters.AddRange(ListSessionsBodyCounter.CreateCounterCreationData());
            installer.Counters.AddRange(GetImageWholeBodyCounter.CreateCounterCreationData());
            installer.Counters.AddRange(UpdateResourcesImageCacheCounter.CreateCounterCreationData());
            // Without this step the category installer is built but never run.
            Installers.Add(installer);
        }
    }
}
