using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;

using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment
{
    /// <summary>
    /// Deploying a web application consists of:
    /// 1.  Copying files from a feature to the web application installation folder
    /// 2.  Creating an app pool and running the web application as that app pool
    /// 3.  Configuring the web application for ASP.NET 4.5
    /// 4.  Configuring the authentication for the web application to reflect the feature class forms auth and anonymous access flags
    /// </summary>
    public class WebApplicationDeployer : FeatureDeployment
    {
        private const string appInitializationConfig = @"
    <applicationInitialization skipManagedModules=""true"" >
      <add initializationPage=""/endpoints/v1"" />
    </applicationInitialization>";

        /// <summary>
        /// Delegates with all optional values null, so an app pool is created and event source
        /// defaults; instance and deploy folder are set only after the chained constructor has
        /// validated the arguments.
        /// </summary>
        public WebApplicationDeployer(FeatureClass featureClass,  IFeatureInstance instance, IIISManager iisManager, long siteId,  string virtualPath, string deployDir) : this(featureClass, iisManager, siteId, virtualPath, null, null, null, null, null)
        {
            this.Instance = instance;
            this.InstallFolder = deployDir;
        }

        public WebApplicationDeployer(FeatureClass featureClass, IIISManager iisManager, long siteId, string virtualPath)
            : this(featureClass, iisManager, siteId, virtualPath, null, null, null, null, null)
        {
           
        }

        /// <param name="featureClass">The feature class.</param>        
        /// <param name="iisManager">The web applications IIS manager.</param>
        /// <param name="siteId">The id of the web application's parent site.</param>
        /// <param name="virtualPath">The virtual path of the web application.</param>
        /// <param name="installFolder">(optional) Path of the folder to install the web application. If this is not set, the default path of the web application is used.</param>
        /// <param name="optionalAppPoolName">(optional) The app pool to use in IIS. If this is not set, one will be created.</param>
        /// <param name="optionalEventSource">(optional) The event source for the web application.</param>
        /// <param name="hostBaseUrl">(optional) The host base url to use when load balancing is configured.</param>
        /// <param name="defaultDocuments">(optional) A set of web documents that should be loaded automatically by IIS.</param>
        public WebApplicationDeployer(FeatureClass featureClass, IIISManager iisManager, long siteId, string virtualPath, string installFolder, string optionalAppPoolName, string optionalEventSource, string hostBaseUrl, IEnumerable<string> defaultDocuments)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }
            // An ill-formed virtual path is rejected here, before any step is built, so every step
            // created later can rely on a valid path.
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("virtualPath");
            }
            if (iisManager == null)
            {
                throw new ArgumentNullException("iisManager");
            }

            this.VirtualPath = virtualPath;
            this.SiteId = siteId;
            this.InstallFolder = installFolder;
            this.FeatureClass = featureClass;
            this.IisManager = iisManager;
            this.HostBaseUrl = hostBaseUrl;

            // Null or empty both fall back to "WebApplication", so EventSourceName is never empty
            // when the event source steps are built.
            if (!string.IsNullOrEmpty(optionalEventSource))
            {
                this.EventSourceName = optionalEventSource;
            }
            else
                this.EventSourceName = "WebApplication";

            // Naming an existing pool turns off pool creation; GetDefaultDeploymentSteps then
            // requires that pool to exist already.
            this.CreateDefaultAppPool = true;
            if (!string.IsNullOrEmpty(optionalAppPoolName))
            {
                this.AppPoolName = optionalAppPoolName;
                this.CreateDefaultAppPool = false;
            }

            this.DefaultDocuments = defaultDocuments;

            Trace.WriteLine(string.Format("[WebApplicationDeployer] FeatureClass : {0}", this.FeatureClass.Name));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] SiteId : {0}", this.SiteId));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] VirtualPath : {0}", this.VirtualPath));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] EventSourceName : {0}", this.EventSourceName));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] AppPoolName : {0}", this.AppPoolName));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] CreateDefaultAppPool : {0}", this.CreateDefaultAppPool));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] Host BaseUrl : {0}", this.HostBaseUrl));

            // A null list means default documents are turned off for the application, not left at
            // the IIS defaults; an empty list only logs an empty line.
            if (this.DefaultDocuments == null)
            {
                Trace.WriteLine("[WebApplicationDeployer] No default documents were specified, default documents will be disabled for this web application.");
            }
            else
            {
                Trace.Write("[WebApplicationDeployer] This web app will have the following default documents: ");
                foreach (var s in this.DefaultDocuments)
                {
                    Trace.Write(string.Format("{0}, ", s));
                }
                Trace.WriteLine("");
            }
        }

        #region Properties

        /// <summary>
        /// Host BaseUrl to be used when load balancing configuration is enabled. This property would set hostBaseUrl attribute under /configuration/obrotro.deliveryservices/routing in web.config file.
        /// This should be of the format https://xxx.xxx.xxx.xxx/xxx where xxx.xx.xx.xxx can be a load balancer host or SF DNS.
        /// </summary>
        public string HostBaseUrl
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
        /// The folder the web application is installed in.
        /// </summary>
        public String InstallFolder
        {
            get;
            protected set;
        }

        /// <summary>
        /// Specifies if the default app pool should be created or not.
        /// </summary>
        public bool CreateDefaultAppPool
        {
            get;
            protected set;
        }

        /// <summary>
        /// Specifies the app pool to use when deploying the web application.
        /// </summary>
        public string AppPoolName
        {
            get;
            protected set;
        }

        /// <summary>
        /// The event log source to search for event messages in.
        /// </summary>
        public string EventSourceName
        {
            get;
            protected set;
        }

        /// <summary>
        /// The web applications IIS manager.
        /// </summary>
        public IIISManager IisManager
        {
            get;
            protected set;
        }
        
        /// <summary>
        /// The id of the site the web application is installed in.
        /// </summary>
        public long SiteId
        {
            get;
            protected set;
        }

        /// <summary>
        /// The virtual path of the web application.
        /// </summary>
        public string VirtualPath
        {
            get;
            protected set;
        }
        /// <summary>
        /// The feature instance.
        /// </summary>
        public IFeatureInstance Instance
        {
            get;
            protected set;
        }

        
        /// <summary>
        /// Specifies the default documents of the web application.
        /// </summary>
        public IEnumerable<string> DefaultDocuments
        {
            get;
            protected set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a list of deployment steps to set up a web application.
        /// It copies the files in the given FeatureClass's directory onto the desired IIS application.
        /// It also
        ///  -configures authentication.
        ///  -set ups the handlers for the web application.
        ///  -Installs an app pool for the web app if the default one is used and does not exist yet.
        /// </summary>
        /// <returns>A list of deployment steps to set up a web application.</returns>
        public List<DeploymentStep> GetDefaultDeploymentSteps()
        {
            
            var steps = new List<DeploymentStep>();

            // Resolved at build time rather than in the constructor, so the retract steps only see
            // a folder if one was passed in or this method has already run.
            InstallFolder = string.IsNullOrEmpty(InstallFolder) ? IisManager.GetDefaultFilePath(IisManager.FindSite(SiteId), VirtualPath) : InstallFolder;

            steps.Add(new SetupWebApplicationStep(SiteId, VirtualPath, this.IisManager, this.InstallFolder, this.DefaultDocuments));

            NTAccount appPoolAccount = null;
            // The shared default pool is created only when missing, and only then is its account
            // recorded for the event source step; if the pool already exists, appPoolAccount stays
            // null.
            if (CreateDefaultAppPool)
            {
                // Overwrites AppPoolName even when it was set before, so SetAppPoolStep and
                // SetRequestValidationModeStep always target the default pool in this branch.
                AppPoolName = AppPoolConstants.DEFAULT_APP_POOL_NAME;
                var defaultAppPool = IisManager.FindAppPool(AppPoolConstants.DEFAULT_APP_POOL_NAME);
                if (defaultAppPool == null)
                {
                    var defaultAccount = new NTAccount(AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT);
                    steps.Add(new CreateAppPoolStep(IisManager, AppPoolConstants.DEFAULT_APP_POOL_NAME, defaultAccount, AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT_PASSWORD));
                    appPoolAccount = defaultAccount;
                }
            }
            else
            {
                // A named pool must already exist, because no create step is added for it; a
                // missing pool stops step building with AppPoolNotFoundException.
                var appPool = IisManager.FindAppPool(AppPoolName);
                if (appPool == null)
                {
                    throw new AppPoolNotFoundException { AppPoolName = AppPoolName };
                }
                // Only custom accounts are verified, so a bad credential fails now rather than
                // partway through deployment.
                if (appPool.IsCustomAccount())
                {
                    appPool.Account.Verify();
                }
                appPoolAccount = appPool.Account;
            }
            
            // Must follow CreateAppPoolStep, since the pool may not exist until that step runs.
            steps.Add(new SetAppPoolStep(SiteId, VirtualPath, this.IisManager, this.AppPoolName));

            steps.Add(new SetASPNetWildcardMappingStep(SiteId, VirtualPath, this.IisManager));

            // Template files are copied before the web.config edits below, which all expect
            // web.config in InstallFolder.
            steps.Add(new CopyTemplateFilesStep(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles, this.InstallFolder));

            steps.Add(new SetIISAuthFlagsStep(SiteId, VirtualPath, this.IisManager, this.FeatureClass));

            // The source is created before SetEventSourceStep writes its name into web.config
            // under windowsEventLogger.
            steps.Add(new CreateEventSourceStep("Obrotro Delivery Services", this.EventSourceName));
            steps.Add(new SetEventSourceStep(appPoolAccount, this.InstallFolder, "web.config", EventSourceName, "obrotro.deliveryservices/windowsEventLogger"));

            var webConfigPath = Path.Combine(InstallFolder, "web.config");

            // Routing hostBaseUrl is written only for a non-empty URL; otherwise whatever the
            // template holds stays as it is.
            if (!string.IsNullOrEmpty(HostBaseUrl))
            {
                steps.Add(new SetConfigurationAttributeStep(webConfigPath, "/configuration/obrotro.deliveryservices/routing", "hostBaseUrl", HostBaseUrl));
            }

            // Version 6.2 or later, e.g. 6.2, 6.3 or 10.0; on 6.1 and earlier the
            // applicationInitialization block is not added.
            if ((Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2) || Environment.OSVersion.Version.Major > 6)
            {
                // OS is Windows 8 and higher
                steps.Add(new AddConfigurationStep(webConfigPath, "/configuration/system.webServer", appInitializationConfig));
            }
            // Depends on AppPoolName, which the branch above has already settled.
            steps.Add(new SetRequestValidationModeStep(webConfigPath, this.IisManager, this.AppPoolName));
            steps.Add(new ConfigurePerformanceSettingsStep(webConfigPath));

            return steps;
        }

        /// <summary>
        /// Returns deployment steps that remove a feature's web application. These consist of:
        /// 1. Removing the template files for the web application at the specified install folder, if one is set.
        /// 2. Removing the IIS application entirely.
        /// </summary>
        /// <returns>A list of retract steps that remove a feature's web application.</returns>
        public List<DeploymentStep> GetDefaultRetractSteps()
        {
            // Template files are removed only when a folder is known; the IIS application is
            // always destroyed, with a folder that may be null.
            var steps = new List<DeploymentStep>();
            if (!string.IsNullOrEmpty(InstallFolder))
            {
                steps.Add(new RemoveTemplateFilesStep(this.FeatureClass.TemplateFiles, this.InstallFolder));
            }
            steps.Add(new DestroyWebApplicationStep(this.SiteId, VirtualPath, this.IisManager, this.InstallFolder));
            return steps;
        }

        #endregion
        
    }
}
