/*
 * Restarts the Windows Application Host Helper service (AppHostSvc) by stopping it and then
 * starting it again through the ServiceUtilities helpers.
 */
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.CoreUtilities;
using System.ServiceProcess;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment
{
    /// <summary>
    /// Extension methods for web deployment
    /// </summary>
    public static class WebDeploymentExtensions
    {
        /// <summary>
        /// ApplicationHostHelperService name
        /// </summary>
        private const string ApplicationHostHelperServiceName = "AppHostSvc";

        /// <summary>
        /// Restarts ApplicationHostHelper service
        /// </summary>
        public static void RestartApplicationHostHelperService()
        {
            // The using block disposes the service handle even if stopping or starting throws.
            using (var service = ServiceUtilities.GetService(ApplicationHostHelperServiceName))
            {
                service.ShutDownService(1.Minutes());
                // Start runs only after the shutdown call returns, and each call is given
                // 1.Minutes() as its limit.
                service.StartService(1.Minutes());
            }
        }
    }

}
