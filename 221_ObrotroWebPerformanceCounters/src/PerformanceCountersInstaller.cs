using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace Obrotro.Web.PerformanceCounters
{

    /// <summary>
    /// 
    /// This class is called during the custom actions during the installation, and builds out all the required PerformanceData
    /// for the Perf counters
    /// 
    /// It must be RunInstaller(true)
    /// 
    /// </summary>
    [RunInstaller(true)]
    public class PerformanceCountersInstaller : Installer
    {
        /// <summary>
        /// Both the installer and every counter class use this name, so renaming it renames the
        /// registered category and the category the counters write to together.
        /// </summary>
        public const string Category = "Obrotro Receiver for Web";

        public PerformanceCountersInstaller()
        {
            var installer = new PerformanceCounterInstaller()
            {
                CategoryName = Category,
                CategoryHelp = Category,
                CategoryType = PerformanceCounterCategoryType.SingleInstance
            };
            // Each counter class contributes its own creation data; a counter class left out here
            // gets no counters registered in the category.
            installer.Counters.AddRange(LoginAttemptPerformanceCounter.CreateCounterCreationData());
            installer.Counters.AddRange(ListResourcesPerformanceCounter.CreateCounterCreationData());
            installer.Counters.AddRange(IconPerformanceCounter.CreateCounterCreationData());
            installer.Counters.AddRange(LaunchStatusPerformanceCounter.CreateCounterCreationData());
            installer.Counters.AddRange(LaunchIcaPerformanceCounter.CreateCounterCreationData());
            // Nothing is registered unless the nested installer is added to Installers.
            Installers.Add(installer);
        }
    }
}
