/*
 * Deletes the IIS location paths of a feature's template folders and files under one application
 * of a site. The constructor checks its arguments once, so Execute can use them freely. Execute
 * finds the site, builds full paths from SetIISAuthFlagsStep's folder and file lists, and removes
 * them in a single IIS manager call.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Removes the IIS location paths that SetIISAuthFlagsStep made for the feature's template files
    /// under the application at the virtual path. A retraction step: nothing is rolled back.
    /// </summary>
    public class RemoveIISLocationPathsStep : DeploymentStep
    {
        public RemoveIISLocationPathsStep(long siteId, string virtualPath, IIISManager iisManager, FeatureClass featureClass)
        {
            // A virtual path that IsWellFormedVirtualPath rejects is refused here, before it can
            // prefix any location path.
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new System.ArgumentOutOfRangeException("virtualPath");
            }
            if (iisManager == null)
            {
                throw new System.ArgumentNullException("iisManager");
            }
            if (featureClass == null)
            {
                throw new System.ArgumentNullException("featureClass");
            }
            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
            FeatureClass = featureClass;
        }

        protected long SiteId { get; set; }
        protected string VirtualPath { get; set; }
        protected IIISManager IISManager { get; set; }
        protected FeatureClass FeatureClass { get; set; }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("RemoveIISLocationPathsStep:Execute starts");
            IWebSite webSite = IISManager.FindSite(SiteId);
            if (webSite == null)
            {
                // A site that no longer exists leaves nothing to remove, so the step ends quietly
                // instead of failing.
                return;
            }

            // The application's own location (its root, "/") stays: only the feature's folders and files go.
            List<string> paths = SetIISAuthFlagsStep.GetFolderAuthFlags(FeatureClass.TemplateFiles)
                .Concat(SetIISAuthFlagsStep.GetFileAuthFlags(FeatureClass.TemplateFiles))
                .Where(path => path.Key != "/")
                .Select(path => VirtualPath.TrimEnd('/') + path.Key)
                .ToList();
            // With VirtualPath "/app/" and the key "/bin", TrimEnd gives "/app" and the path
            // removed is "/app/bin".
            IISManager.RemoveLocationPaths(webSite, paths);
            Trace.WriteLine("RemoveIISLocationPathsStep:Execute ends");
        }
    }
}
