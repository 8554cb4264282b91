/*
 * Base for cmdlets that resolve an IIS web application from one of three inputs: a site id plus
 * virtual path, a feature instance bound from the pipeline, or a feature instance id string.
 * FindFeatureInstance turns the bound parameter set into a framework instance.
 * FindWebApplicationInstance climbs the parent chain to the enclosing WebApplicationInstance, and
 * FindWebApplicationSiteAndPath reduces either route to a site id and virtual path.
 * FindWebApplication then asks the lazily created IIS manager for the matching IWebApplication.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets
{
    public abstract class LocateWebApplicationBase : DSCmdletBase
    {
        #region Bindable Properties

        [Parameter(
            Position = 0,
            Mandatory = true,
            ParameterSetName = ParamSetWebLocation)]
        public long SiteId { get; set; }

        [Parameter(
            Position = 1,
            Mandatory = true,
            ParameterSetName = ParamSetWebLocation)]
        [ValidateNotNullOrEmpty]
        public string VirtualPath { get; set; }

        [Parameter(
            Position = 0,
            Mandatory = true,
            ValueFromPipeline = true,
            ParameterSetName = ParamSetInstance)]
        [ValidateNotNull]
        public IFeatureInstance FeatureInstance { get; set; }

        [Parameter(
            Position = 0,
            Mandatory = true,
            ParameterSetName = ParamSetInstanceId)]
        [ValidateNotNullOrEmpty]
        public string FeatureInstanceId { get; set; }

        #endregion

        #region Common Functions

        /// <summary>
        /// Creates the manager on first use and caches it in webManager for the life of this cmdlet
        /// object. If the factory returns null, WebApplicationNotFoundException is thrown with no
        /// site or path recorded, and the next access tries the factory again.
        /// </summary>
        protected IIISManager WebManager
        {
            get
            {
                if (webManager != null)
                {
                    return webManager;
                }

                webManager = IisManagerFactory.Create();

                if (webManager == null)
                {
                    throw new WebApplicationNotFoundException();
                }

                return webManager;
            }            
        }

        /// <summary>
        /// Reads the registry on every access instead of caching the controller.
        /// </summary>
        protected static IFrameworkController FrameworkController
        {
            get
            {
                return DSRegistry.GetRegistry().FrameworkController;
            }
        }

        /// <summary>
        /// On failure it returns false, leaving siteId at long.MinValue and virtualPath empty. The
        /// web location set returns its parameters as given, without checking the framework or IIS.
        /// Otherwise, for example, an id of a child feature climbs to its WebApplicationInstance,
        /// and that instance's site and path are returned.
        /// </summary>
        protected bool FindWebApplicationSiteAndPath(out long siteId, out string virtualPath)
        {
            siteId = long.MinValue;
            virtualPath = string.Empty;

            if (ParameterSetName.Equals(ParamSetWebLocation))
            {
                siteId = SiteId;
                virtualPath = VirtualPath;
                return true;
            }

            IFeatureInstance instance = FindFeatureInstance();

            if (instance == null)
            {
                return false;
            }

            WebApplicationInstance webAppInstance = FindWebApplicationInstance(instance);

            if (webAppInstance == null)
            {
                return false;
            }

            siteId = webAppInstance.SiteId;
            virtualPath = webAppInstance.VirtualPath;
            return true;
        }

        /// <summary>
        /// Returns null when no site and path can be resolved, and otherwise whatever the IIS
        /// manager's FindApplication returns for them.
        /// </summary>
        protected IWebApplication FindWebApplication()
        {
            long siteId;
            string virtualPath;
            if (!FindWebApplicationSiteAndPath(out siteId, out virtualPath))
            {
                return null;
            }

            return WebManager.FindApplication(siteId, virtualPath);
        }

        /// <summary>
        /// Returns the instance itself if it already is a web application. The loop ends with null
        /// once GetInstance returns null for a parent id.
        /// </summary>
        protected static WebApplicationInstance FindWebApplicationInstance(IFeatureInstance instance)
        {
            while (instance != null)
            {
                if (instance is WebApplicationInstance)
                {
                    return instance as WebApplicationInstance;
                }
                instance = FrameworkController.GetInstance(instance.ParentInstance);
            }
            return null;
        }

        /// <summary>
        /// Instances that are not web applications become null through the as cast and are skipped.
        /// The first match in the controller's order wins, and the path is compared ignoring case.
        /// </summary>
        protected static WebApplicationInstance FindWebApplicationInstance(long siteId, string virtualPath)
        {
            return FrameworkController.FeatureInstances
                .Select(instance => instance as WebApplicationInstance)
                .FirstOrDefault(webApplication => webApplication != null
                    && webApplication.SiteId == siteId
                    && webApplication.VirtualPath.Equals(virtualPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The instance set re-fetches by Id from the controller instead of returning the piped
        /// object, so an object the controller does not know gives null. The id set throws
        /// FormatException for text the Guid constructor rejects, and any other set name gives
        /// null.
        /// </summary>
        protected IFeatureInstance FindFeatureInstance()
        {
            switch (ParameterSetName)
            {
                case ParamSetWebLocation:
                    return FindWebApplicationInstance(SiteId, VirtualPath);
                case ParamSetInstance:
                    return FrameworkController.GetInstance(FeatureInstance.Id);
                case ParamSetInstanceId:
                    return FrameworkController.GetInstance(new Guid(FeatureInstanceId));
            }
            return null;
        }

        #endregion

        #region Variables

        /// <summary>
        /// Backing cache for WebManager; it stays null until the factory first returns a manager.
        /// </summary>
        private IIISManager webManager;

        #endregion

        /// <summary>
        /// Same string as the web location set name in AddWebFeatureBase, so both cmdlet families
        /// report the same set name for site and path input.
        /// </summary>
        protected const string ParamSetWebLocation = "WebApplicationLocation";
        protected const string ParamSetInstance = "FeatureInstance";
        protected const string ParamSetInstanceId = "FeatureInstanceId";
    }
}
