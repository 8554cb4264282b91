/*
 * Registers a Windows performance counter category at install time: the installer class adds one
 * counter installer built by a static factory, which sets the category's name, help text and
 * instance type and takes its counter definitions from the controller action counter class.
 */
using System.Configuration.Install;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.WebApplication.PerformanceCounters
{
    /// <summary>
    /// With RunInstaller(true), installation tools such as InstallUtil find and run this class.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        public CountersInstaller()
        {
            Installers.AddRange(new Installer[]
                                    {
                                        WebApplicationControllerPerformanceCounterInstaller.CreateInstaller()
                                    });
        }
    }

    public class WebApplicationControllerPerformanceCounterInstaller
    {
        public static PerformanceCounterInstaller CreateInstaller()
        {
            PerformanceCounterInstaller result = new PerformanceCounterInstaller();
            result.CategoryName = "Obrotro Delivery Services Web Application";
            result.CategoryHelp = "Obrotro Delivery Services Web Application";
            // MultiInstance means counters are written under named instances, so values can be
            // kept separately per instance.
            result.CategoryType = PerformanceCounterCategoryType.MultiInstance;

            // The counter definitions come from ControllerActionPerformanceCounter rather than
            // being listed here.
            result.Counters.AddRange(Mvc.PerformanceCounters.ControllerActionPerformanceCounter.CreateCounterCreationData());

            return result;
        }
    }
}
