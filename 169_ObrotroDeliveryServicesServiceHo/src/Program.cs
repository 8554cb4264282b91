using System.ServiceProcess;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost
{
    internal static class Program
    {
        /// <summary>
        /// The hosting service's entry point: runs HostingWindowsService under the service control
        /// manager (or mono-service).
        /// </summary>
        private static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new HostingWindowsService() });
        }
    }
}
