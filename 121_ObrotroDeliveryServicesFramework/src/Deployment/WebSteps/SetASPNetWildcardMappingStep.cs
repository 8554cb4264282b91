/*
 * Defines a deployment step that sends all requests of one IIS application through ASP.NET.
 * CheckPrerequisites throws AspNetNotAvailableException when the IIS manager reports that ASP.NET
 * is not enabled. Execute then finds the application by site id and virtual path and asks the
 * manager to set the wildcard mapping on it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Maps every request of the IIS application at the virtual path to ASP.NET.
    /// </summary>
    public class SetASPNetWildcardMappingStep : DeploymentStep
    {
        public SetASPNetWildcardMappingStep(long siteId, string virtualPath, IIISManager iisManager)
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
        }

        protected long SiteId { get; set; }
        protected string VirtualPath { get; set; }
        protected IIISManager IISManager { get; set; }

        public override void CheckPrerequisites()
        {
            if (!IISManager.GetAspNetEnabled())
            {
                throw new AspNetNotAvailableException();
            }
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine(string.Format("SetASPNetWildcardMappingStep: {0} {1}", SiteId, VirtualPath));
            // The application is looked up only here, not in the constructor or in the
            // prerequisites, so it need only exist by the time this step runs. If it does not
            // exist, the step throws instead of doing nothing.
            IWebApplication webApplication = IISManager.FindApplication(SiteId, VirtualPath);
            if (webApplication == null)
            {
                throw new WebApplicationNotFoundException { SiteId = SiteId, VirtualPath = VirtualPath };
            }
            IISManager.SetAspNetWildcardMapping(webApplication);
        }
    }
}
