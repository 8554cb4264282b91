/*
 * Defines a reversible deployment step that moves one IIS application into a named pool. Execute
 * records in previousAppPool the pool the application used before the switch. RollBack reads that
 * field to move the application back, so RollBack has an effect only after an Execute that got as
 * far as the switch.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Runs the IIS application at the virtual path in the named application pool. Rollback puts
    /// the application back in the pool it had.
    /// </summary>
    public class SetAppPoolStep : DeploymentStep
    {
        /// <summary>
        /// Stays null until Execute has found both the application and the target pool; RollBack
        /// treats null or empty as nothing to undo.
        /// </summary>
        private string previousAppPool;

        public SetAppPoolStep(long siteId, string virtualPath, IIISManager iisManager, string appPoolName)
        {
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new System.ArgumentOutOfRangeException("virtualPath");
            }
            if (iisManager == null)
            {
                throw new System.ArgumentNullException("iisManager");
            }
            if (string.IsNullOrEmpty(appPoolName))
            {
                throw new System.ArgumentNullException("appPoolName");
            }
            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
            AppPoolName = appPoolName;
        }

        protected long SiteId { get; set; }
        protected string VirtualPath { get; set; }
        protected IIISManager IISManager { get; set; }
        protected string AppPoolName { get; set; }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine(string.Format("SetAppPoolStep: {0} {1} to {2}", SiteId, VirtualPath, AppPoolName));
            // The application is checked before the pool, so a missing application throws
            // WebApplicationNotFoundException even when the pool is missing too.
            IWebApplication webApplication = FindApplication();
            IAppPool appPool = IISManager.FindAppPool(AppPoolName);
            if (appPool == null)
            {
                throw new AppPoolNotFoundException { AppPoolName = AppPoolName };
            }
            // Saved only after both lookups succeed, so an Execute that throws leaves nothing for
            // RollBack to restore.
            previousAppPool = webApplication.AppPool;
            IISManager.SetApplicationPool(webApplication, appPool);
        }

        public override void RollBack()
        {
            if (string.IsNullOrEmpty(previousAppPool))
            {
                return;
            }
            IAppPool appPool = IISManager.FindAppPool(previousAppPool);
            IWebApplication webApplication = IISManager.FindApplication(SiteId, VirtualPath);
            // If the earlier pool or the application no longer exists, RollBack leaves the
            // application as it is without throwing.
            if (appPool != null && webApplication != null)
            {
                IISManager.SetApplicationPool(webApplication, appPool);
            }
        }

        private IWebApplication FindApplication()
        {
            IWebApplication webApplication = IISManager.FindApplication(SiteId, VirtualPath);
            if (webApplication == null)
            {
                throw new WebApplicationNotFoundException { SiteId = SiteId, VirtualPath = VirtualPath };
            }
            return webApplication;
        }
    }
}
