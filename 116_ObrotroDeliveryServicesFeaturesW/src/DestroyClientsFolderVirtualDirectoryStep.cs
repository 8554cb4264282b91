using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    /// <summary>
    /// Retract-time counterpart of the create step; it removes only the IIS "/clients" virtual
    /// directory and leaves the folder on disk.
    /// </summary>
    internal class DestroyClientsFolderVirtualDirectoryStep:DeploymentStep
    {
        /// <summary>
        /// a field that stores the IIS manager
        /// </summary>
        protected IIISManager IISManager { get; set; }

        /// <summary>
        /// a field that stores the site Id
        /// </summary>
        protected long SiteId { get; set; }

        /// <summary>
        /// a field that stores the virtual path
        /// </summary>
        protected string VirtualPath { get; set; }

        /// <summary>
        /// Initializes a new instance of the Obrotro.DeliveryServices.Features.WebReceiver.Installer.DestroyClientsFolderVirtualDirectory class
        /// </summary>
        /// <param name="siteId">site Id</param>
        /// <param name="virtualPath">virtual path</param>
        /// <param name="iisManager">iis manager</param>
        public DestroyClientsFolderVirtualDirectoryStep(long siteId, string virtualPath, IIISManager iisManager)
        {
            if (iisManager == null)
            {
                throw new ArgumentNullException("iisManager");
            }

            // The same virtual path rule as at deploy time applies, so a path accepted then is
            // also accepted here.
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new MalformedVirtualPathException("virtualPath");
            }

            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
        }

        /// <summary>
        /// Executes the Obrotro.DeliveryServices.Features.WebReceiver.Installer.DestroyClientsFolderVirtualDirectory step
        /// </summary>
        /// <param name="propertyBag">the property bag for communicating with previous steps</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("DestroyClientsFolderVirtualDirectoryStep Starts");
            IWebApplication application = IISManager.FindApplication(SiteId, VirtualPath);
            // Running retract when the application is already gone is a no-op, so a repeated or
            // partial retract does not fail here.
            if (application != null)
            {
                IISManager.DestroyVirtualDirectory(application, "/clients");
            }
            Trace.WriteLine("DestroyClientsFolderVirtualDirectoryStep Ends");
        } 
    }
}
