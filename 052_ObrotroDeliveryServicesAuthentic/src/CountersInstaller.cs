/*
 * Registers the "Obrotro AG Basic" performance counter category and the AG Callback counter data
 * when the assembly is run by an installer tool, which finds this class through
 * RunInstaller(true).
 */
using System.Diagnostics;
using System.Configuration.Install;


using System.ComponentModel;


namespace Obrotro.DeliveryServices.Authentication.GallaVik.PerformanceCounters
{    
    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        public CountersInstaller()
        {
            PerformanceCounterInstaller categoryInstaller = new PerformanceCounterInstaller();
            categoryInstaller.CategoryName = "Obrotro AG Basic";
            categoryInstaller.CategoryHelp = "Obrotro AG Basic";
            // SingleInstance means counters in this category have no per-instance names.
            categoryInstaller.CategoryType = PerformanceCounterCategoryType.SingleInstance;
     
            // categoryInstaller includes the Counters collection which functions as a collection of counter installers.
            categoryInstaller.Counters.AddRange(global::Obrotro.DeliveryServices.Authentication.GallaVik.PerformanceCounters.AGCallbackCounter.CreateCounterCreationData());

            // As a child installer, the category is installed and uninstalled together with this
            // installer.
            this.Installers.Add(categoryInstaller);
        }
  }

}
