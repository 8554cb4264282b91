using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Stops the application pool that runs the deployer's web application, so that its files are
    /// not in use while the retract steps after it remove them. The retracting feature starts the
    /// pool again when it is done.
    /// </summary>
    public class StopApplicationPoolStep : DeploymentStep
    {
        public StopApplicationPoolStep(WebApplicationDeployer deployer)
        {
            if (deployer == null)
            {
                throw new System.ArgumentNullException("deployer");
            }
            Deployer = deployer;
        }

        protected WebApplicationDeployer Deployer { get; set; }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            IWebApplication webApplication = Deployer.IisManager.FindApplication(Deployer.SiteId, Deployer.VirtualPath);
            string appPool = webApplication != null ? webApplication.AppPool : Deployer.AppPoolName;
            if (string.IsNullOrEmpty(appPool))
            {
                return;
            }
            Trace.WriteLine(string.Format("StopApplicationPoolStep: stopping {0}", appPool));
            Deployer.IisManager.StopApplicationPool(appPool);
        }
    }
}
