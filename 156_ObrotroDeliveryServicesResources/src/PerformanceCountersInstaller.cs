/*
 * Registers the resources counter category and all five counters at install time. It takes each
 * counter's creation data from that counter's own class, so each name is defined in one place.
 */
#region

using System.ComponentModel;
using System.Diagnostics;
using System.Configuration.Install;

#endregion

namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    /// <summary>
    /// RunInstaller(true) lets installation tools such as InstallUtil find and run this installer.
    /// </summary>
    [RunInstaller(true)]
    public class PerformanceCountersInstaller : Installer
    {
        public PerformanceCountersInstaller()
        {
            var installer = new PerformanceCounterInstaller();
            installer.CategoryName = PerformanceCounterConstants.Category;
            installer.CategoryHelp = PerformanceCounterConstants.Category;
            // Single-instance means each counter holds one value rather than one value per
            // instance.
            installer.CategoryType = PerformanceCounterCategoryType.SingleInstance;
            installer.Counters.AddRange(FindAllResourcesCounter.CreateCounterCreationData());
            installer.Counters.AddRange(FindResourceByIdCounter.CreateCounterCreationData());
            installer.Counters.AddRange(IcaLaunchCounter.CreateCounterCreationData());
            installer.Counters.AddRange(RadeLaunchCounter.CreateCounterCreationData());
            installer.Counters.AddRange(FindSessionByIdCounter.CreateCounterCreationData());

            Installers.Add(installer);
        }
    }
}
