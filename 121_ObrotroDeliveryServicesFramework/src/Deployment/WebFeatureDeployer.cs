using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment
{
    /// <summary>
    /// Web Feature Deployer
    /// </summary>
    public class WebFeatureDeployer : FeatureDeployment
    {
        #region Private Constants

        private const string RelativeMergeFilePath = "admin\\web.merge.config";
        private const string RelativeUnmergeFilePath = "admin\\web.unmerge.config";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the WebFeatureDeployer class.
        /// </summary>
        /// <param name="featureClass">The feature class.</param>
        /// <param name="siteId">The id of the site the feature is used in.</param>
        /// <param name="virtualPath">The place the feature's web application script is relative to the physical folder its files are at.</param>
        /// <param name="path">The path containing the web application.</param>
        public WebFeatureDeployer(FeatureClass featureClass, long siteId, string virtualPath, string path)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }
            // A bad path throws ArgumentNullException here, not ArgumentOutOfRangeException.
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentNullException("virtualPath");
            }
            this.FeatureClass = featureClass;
            this.SiteId = siteId;
            this.VirtualPath = virtualPath;
            this.InstallPath = path;
            // Always makes its own IIS manager; none is injected.
            this.IisManager = IisManagerFactory.Create();
        }
        #endregion

        #region Properties

        /// <summary>
        /// The path containing the web application.
        /// </summary>
        public string InstallPath
        {
            get;
            protected set;
        }

        /// <summary>
        /// The id of the site in use.
        /// </summary>
        public long SiteId
        {
            get;
            protected set;
        }

        /// <summary>
        /// The virtual path in use.
        /// </summary>
        public string VirtualPath
        {
            get;
            protected set;
        }

        /// <summary>
        /// The feature class.
        /// </summary>
        public FeatureClass FeatureClass
        {
            get;
            protected set;
        }

        /// <summary>
        /// The web feature's IIS manager.
        /// </summary>
        public IIISManager IisManager
        {
            get;
            protected set;
        }

        /// <summary>
        /// The web application being managed.
        /// </summary>
        public IWebApplication WebApplication
        {
            get;
            protected set;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a list of deployment steps to install a feature with a web application onto an IIS web application. The steps are:
        /// 1. Copy files from the source of the feature onto the IIS web application.
        /// 2. Allow anonymous access if the feature allows anonymous access.
        /// 3. Allow form auth if the feature uses form authentication.
        /// 4. Merge the feature's merge file into the web application's web config, if the feature has one.
        /// </summary>
        /// <returns>A list of steps to set up the web application.</returns>
        public List<DeploymentStep> GetDefaultDeploymentSteps()
        {
            // The site and the application must both already exist; this deployer adds a feature
            // onto an application and never creates one.
            IWebSite webSite = IisManager.FindSite(SiteId);
            if (webSite == null)
            {
                Trace.WriteLine(string.Format("There is no web site at site id: {0}", SiteId));
                throw new WebSiteNotFoundException
                {
                    SiteId = SiteId
                };
            }

            // Kept in a property so later callers can use the resolved application folder.
            this.WebApplication = IisManager.FindApplication(SiteId, VirtualPath);
            if (this.WebApplication == null)
            {
                Trace.WriteLine(string.Format("There is no a web app at SiteID: {0}, VirtualPath: {1}", SiteId, VirtualPath));
                throw new WebApplicationNotFoundException
                {
                    SiteId = SiteId,
                    VirtualPath = VirtualPath
                };
            }

            // Auth flags are set after the copy, so location paths that come from the copied files
            // are in place first.
            var webfeatureDeploymentSteps = new List<DeploymentStep>()
                {
                    new CopyTemplateFilesStep(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles , this.WebApplication.Folder),
                    new SetIISAuthFlagsStep(SiteId, VirtualPath, this.IisManager, this.FeatureClass),
                };

            var webConfigPath = Path.Combine(this.WebApplication.Folder, "web.config");
            var mergeFilePath = Path.Combine(FeatureClass.DirectoryPath, RelativeMergeFilePath);
            // The merge is optional; if the feature has no admin\web.merge.config, web.config is
            // left unchanged.
            if (File.Exists(mergeFilePath))
            {
                webfeatureDeploymentSteps.Add(new MergeConfigurationStep(mergeFilePath, webConfigPath, true));
            }

            return webfeatureDeploymentSteps;

        }

        /// <summary>
        /// Creates a list of retract steps to remove a feature's web config and template files.
        /// </summary>
        /// <returns>The list of retract steps to remove the template files and web config associated to a feature.</returns>
        public List<DeploymentStep> GetDefaultRetractSteps()
        { 
            // Uses InstallPath rather than the application folder, so it does not need IIS
            // lookups; InstallPath must be non-null for Path.Combine.
            var webfeatureDeploymentSteps = new List<DeploymentStep>()
                {
                    new RemoveTemplateFilesStep(this.FeatureClass.TemplateFiles, this.InstallPath),
                    new RemoveIISLocationPathsStep(SiteId, VirtualPath, IisManager, FeatureClass)
                };
            var webConfigPath = Path.Combine(InstallPath, "web.config");
            var unmergeFilePath = Path.Combine(FeatureClass.DirectoryPath, RelativeUnmergeFilePath);
            // Unmerging reuses MergeConfigurationStep with the unmerge file; a missing file is
            // only traced, and the other steps still run.
            if (File.Exists(unmergeFilePath))
            {
                webfeatureDeploymentSteps.Add(new MergeConfigurationStep(unmergeFilePath, webConfigPath, true));
            }
            else
            {
                Trace.WriteLine(string.Format("No unmerge file found for: {0}", FeatureClass.Name));
            }

            return webfeatureDeploymentSteps;
        }
        #endregion
    }
}
