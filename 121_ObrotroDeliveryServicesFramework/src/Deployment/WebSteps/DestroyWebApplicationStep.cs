/*
 * Tears down a web application in three parts, each skipped when what it acts on is already gone:
 * first the application, then the site's location paths for the virtual path, then the physical
 * folders. A missing application or site is passed over rather than thrown on, so running the step
 * again after a partial removal still completes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Removes the IIS application at the virtual path, its location paths, and (when the install
    /// folder is known) the folders made for it. A retraction step: nothing is rolled back.
    /// </summary>
    public class DestroyWebApplicationStep : DeploymentStep
    {
        public DestroyWebApplicationStep(long siteId, string virtualPath, IIISManager iisManager, string installFolder)
        {
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new System.ArgumentOutOfRangeException("virtualPath");
            }
            if (iisManager == null)
            {
                throw new System.ArgumentNullException("iisManager");
            }
            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
            InstallFolder = installFolder;
        }

        protected long SiteId { get; set; }
        protected string VirtualPath { get; set; }
        protected IIISManager IISManager { get; set; }
        protected string InstallFolder { get; set; }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("DestroyWebApplicationStep:Execute starts");
            IWebApplication webApplication = IISManager.FindApplication(SiteId, VirtualPath);
            if (webApplication != null)
            {
                IISManager.DestroyApplication(webApplication);
            }

            // The site is looked up separately from the application, so location paths and folders
            // are still cleaned up when the application was already destroyed.
            IWebSite webSite = IISManager.FindSite(SiteId);
            if (webSite != null)
            {
                IISManager.RemoveLocationPathsForVirtualPath(webSite, VirtualPath);
                // A null or empty install folder leaves the folders on disk, but the location
                // paths are still removed.
                if (!string.IsNullOrEmpty(InstallFolder))
                {
                    IISManager.RemovePhysicalFoldersForApplication(webSite, InstallFolder, VirtualPath);
                }
            }
            Trace.WriteLine("DestroyWebApplicationStep:Execute ends");
        }
    }
}
