/*
 * Defines a reversible deployment step that creates one IIS application. CheckPrerequisites
 * requires that the site exists and that the virtual path holds no application yet. Execute
 * creates the install folder if needed, noting that in folderCreated, creates the application and
 * keeps it in WebApplication, then sets the default documents. RollBack uses those two fields to
 * undo only what this step made.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Creates the IIS application at the virtual path of the site, on the install folder (created
    /// when missing), with the default documents given. Rollback destroys the application and the
    /// folder if this step created it.
    /// </summary>
    public class SetupWebApplicationStep : DeploymentStep
    {
        /// <summary>
        /// True only when Execute itself created the install folder, so RollBack never deletes a
        /// folder that existed before.
        /// </summary>
        private bool folderCreated;

        public SetupWebApplicationStep(long siteId, string virtualPath, IIISManager iisManager, string installFolder, IEnumerable<string> defaultDocuments)
        {
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new System.ArgumentOutOfRangeException("virtualPath");
            }
            if (iisManager == null)
            {
                throw new System.ArgumentNullException("iisManager");
            }
            if (string.IsNullOrEmpty(installFolder))
            {
                throw new System.ArgumentNullException("installFolder");
            }
            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
            InstallFolder = installFolder;
            // Copied into a new list when the step is built, so later changes to the caller's
            // sequence have no effect. Null becomes an empty list, which skips setting default
            // documents.
            DefaultDocuments = defaultDocuments == null ? new List<string>() : defaultDocuments.ToList();
        }

        protected long SiteId { get; set; }
        protected string VirtualPath { get; set; }
        protected IIISManager IISManager { get; set; }
        protected string InstallFolder { get; set; }
        protected List<string> DefaultDocuments { get; set; }
        protected IWebApplication WebApplication { get; set; }

        public override void CheckPrerequisites()
        {
            IWebSite webSite = IISManager.FindSite(SiteId);
            if (webSite == null)
            {
                throw new WebSiteNotFoundException { SiteId = SiteId };
            }
            if (IISManager.FindApplication(SiteId, VirtualPath) != null)
            {
                throw new WebApplicationAlreadyExists { SiteId = SiteId, VirtualPath = VirtualPath };
            }
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("SetupWebApplicationStep:Execute starts");
            if (!Directory.Exists(InstallFolder))
            {
                Directory.CreateDirectory(InstallFolder);
                folderCreated = true;
            }

            // If CreateApplication throws, WebApplication stays null but folderCreated may already
            // be true, so RollBack still deletes a folder made here.
            WebApplication = IISManager.CreateApplication(IISManager.FindSite(SiteId), VirtualPath, InstallFolder);
            if (DefaultDocuments.Count > 0)
            {
                // The path "/" addresses the application's own root.
                WebApplication.SetDefaultDocuments("/", DefaultDocuments);
            }
            Trace.WriteLine("SetupWebApplicationStep:Execute ends");
        }

        public override void RollBack()
        {
            Trace.WriteLine("SetupWebApplicationStep:RollBack starts");
            if (WebApplication != null)
            {
                IISManager.DestroyApplication(WebApplication);
                // Cleared so that a second RollBack does not try to destroy the same application
                // again.
                WebApplication = null;
            }
            // The application is destroyed before its folder is deleted. The delete is recursive,
            // so it also removes any files placed there since Execute.
            if (folderCreated && Directory.Exists(InstallFolder))
            {
                Directory.Delete(InstallFolder, true);
            }
            Trace.WriteLine("SetupWebApplicationStep:RollBack ends");
        }
    }
}
