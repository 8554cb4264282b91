/*
 * Entry point that hands one ConfigurationReplicationHost to ServiceBase.Run, which blocks while
 * the service control manager drives it.
 */
using System.ServiceProcess;

namespace Obrotro.DeliveryServices.ConfigurationReplication.ServiceHost
{
    internal static class Program
    {
        /// <summary>
        /// Lets strong-named assemblies' code be shared across app domains.
        /// </summary>
        [System.LoaderOptimizationAttribute(System.LoaderOptimization.MultiDomainHost)]
        private static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[]
            {
                new ConfigurationReplicationHost()
            };

            ServiceBase.Run(ServicesToRun);
        }
    }
}
