using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using System.Collections;

namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    /// <summary>
    /// A Web Receiver Instance
    /// </summary>
    public class WebReceiverInstance : ConfigurableFeatureInstanceBase, IWebApplicationInstance
    {
        /// <summary>AppData</summary>
        public const string AppDataFolder = @"App_Data";

        /// <summary>App_Data\NorsavanWebProxyIconCache</summary>
        public const string IconCacheFolder = @"App_Data\NorsavanWebProxyIconCache";

        /// <summary>App_Data\TraceLogFiles</summary>
        public const string TraceLogFolder = @"App_Data\TraceLogFiles";

        /// <summary>contrib</summary>
        public const string ContribFolder = @"contrib";

        /// <summary>
        /// The leading line break and indentation make the element line up with the rest of
        /// system.webServer in the saved file.
        /// </summary>
        private const string appInitializationConfig =
            "\r\n    <applicationInitialization skipManagedModules=\"true\" >\r\n      <add initializationPage=\"/Home/Index\" />\r\n    </applicationInitialization>";

        private const string AppShortcutsHmacElementXPath = "//configuration/obrotro.deliveryservices/cryptography/hmac/add[@name='appShortcuts']";
        private const string AppShortcutsHmacKeyAttributeName = "key";

        /// <summary>
        /// Initializes a new instance of the Obrotro.DeliveryServices.Features.WebReceiver.Installer.WebReceiverInstance class.
        /// </summary>
        /// <param name="id">id of the feature instance</param>
        /// <param name="classType">type of the feature</param>
        /// <param name="parent">parent instance of the second level siteweb instance</param>
        /// <param name="data">additional data which is opaque to the framework and used by the feature</param>
        /// <param name="isDeployed">true if feature instance has been deployed.</param>
        ///<param name="additionalDependencies">dependencies on other features</param>
        public WebReceiverInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        /// <summary>
        /// Id of the site under which the application is fold (or should be installed if not yet deployed).
        /// </summary>
        /// <remarks> read/write </remarks>
        public long SiteId
        {
            get
            {
                // Throws if SiteID is missing or not a number; Deploy checks for the key first in
                // PopulateSiteData.
                return long.Parse( Data["SiteID"] );
            }
            set
            {
                Data["SiteID"] = value.ToString();
            }
        }

        /// <summary>
        /// Virtual path of the application within the website. e.g. /WebReceiver
        /// </summary>
        /// <remarks> read/write </remarks>
        public string VirtualPath
        {
            get
            {
                return Data["VirtualPath"];
            }
            set
            {
                Data["VirtualPath"] = value;
            }
        }

        /// <summary>
        /// deploys the Web Receiver
        /// </summary>
        /// <param name="parent">parent instance of the second level siteweb instance</param>
        /// <param name="data">instance properties</param>
        /// <exception cref="System.ArgumentOutOfRangeException">VirtualPath</exception> 
        /// <exception cref="AspNetNotAvailableException"> AspNet is not installed.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">directory</exception>
        public override void Deploy(IFeatureInstance parent, InstanceProperties data)
        {
            // Site data is validated before any IIS work, so a bad SiteID or virtual path fails
            // without touching the server.
            PopulateSiteData();
            if (!VirtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("VirtualPath");
            }
            try
            {
                IIISManager iisManager = IisManagerFactory.Create();
                if (!iisManager.GetAspNetEnabled())
                {
                    throw new AspNetNotAvailableException();
                }
                string appPool = GetStringOrDefault(data.InstanceData, "ApplicationPool", null);
                var site = iisManager.FindSite(SiteId);
                // Without a Directory value the default file path for the site and virtual path is
                // used, and it must still be a full local path.
                string directory = GetStringOrDefault(data.InstanceData, "Directory", iisManager.GetDefaultFilePath(site, VirtualPath));
                if (!directory.IsFullLocalPath())
                {
                    throw new ArgumentOutOfRangeException("Directory",directory, String.Empty);
                }
                String defDocsStr = GetStringOrDefault(data.InstanceData, "DefaultDocuments", null);
                // DefaultDocuments is a comma-separated list; null or empty leaves the deployer
                // with no default documents.
                var defaultDocuments = !string.IsNullOrEmpty(defDocsStr) ? defDocsStr.Split(',') : null;


                FeatureClass classService = FrameworkController.GetClass(ClassType);
                var deployer = new WebApplicationDeployer(classService, iisManager, SiteId, VirtualPath, directory, appPool, "Obrotro Receiver for Web", null, defaultDocuments);
                deployer.Steps = GetDeploymentSteps(deployer);
                deployer.Execute();
                // These properties are set only after every step succeeds, so a failed deployment
                // leaves the instance marked as not deployed.
                Path = directory;
                ConfigLocation = System.IO.Path.Combine(directory, "web.config");
                ConfigTypeName = FeatureConfigurationType.Web.ToString();
                IsDeployed = true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("WebReceiverInstance:Deploy failed due to exception: " + e);
                throw;
            }
        }

        /// <summary>
        /// Get the deployment steps to deploy a WebApp on IIS7
        /// </summary>
        /// <param name="deployer">webapplication deployer</param>
        /// <returns>Generic list containing deployment steps</returns>
        public virtual List<DeploymentStep> GetDeploymentSteps(WebApplicationDeployer deployer)
        {
            List<DeploymentStep> steps = new List<DeploymentStep>();

            // An empty deployer install folder falls back to the same default path the deploy code
            // computes.
            var installFolder = string.IsNullOrEmpty(deployer.InstallFolder) ? deployer.IisManager.GetDefaultFilePath(deployer.IisManager.FindSite(SiteId), VirtualPath) : deployer.InstallFolder;
            steps.Add(new SetupWebApplicationStep(SiteId, VirtualPath, deployer.IisManager, installFolder, deployer.DefaultDocuments));

            //specify the actual login that the app pool will be mapped to as order doesn't matter (will do for default app pool, will be preset for specified app pool
            NTAccount actualAppPoolAccount = null;
            string actualAppPoolName = deployer.AppPoolName;
            // The default app pool is created only when it does not exist yet; otherwise its
            // account stays null and the event source step gets no account.
            if (deployer.CreateDefaultAppPool)
            {
                actualAppPoolName = AppPoolConstants.DEFAULT_APP_POOL_NAME;
                var defaultAppPool = deployer.IisManager.FindAppPool(AppPoolConstants.DEFAULT_APP_POOL_NAME);
                if (defaultAppPool == null)
                {
                    var account = new NTAccount(AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT);
                    // Verify runs while the step list is being built, so an unresolvable account
                    // fails before any step executes.
                    account.Verify();
                    steps.Add(new CreateAppPoolStep(deployer.IisManager, AppPoolConstants.DEFAULT_APP_POOL_NAME, account, AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT_PASSWORD));
                    actualAppPoolAccount = account;
                }
            }
            else
            {
                var appPool = deployer.IisManager.FindAppPool(deployer.AppPoolName);
                if (appPool == null)
                {
                    AppPoolNotFoundException ex = new AppPoolNotFoundException();
                    ex.AppPoolName = deployer.AppPoolName;
                    throw ex;
                }
                appPool.Account.Verify();
                actualAppPoolAccount = appPool.Account;
            }

            // Must follow app pool creation so the pool exists when the application is assigned to
            // it.
            steps.Add(new SetAppPoolStep(SiteId, VirtualPath, deployer.IisManager, actualAppPoolName));
            steps.Add(new SetASPNetWildcardMappingStep(SiteId, VirtualPath, deployer.IisManager));
            steps.Add(new CopyTemplateFilesStep(deployer.FeatureClass.DirectoryPath, deployer.FeatureClass.TemplateFiles, installFolder));
            steps.Add(new SetIISAuthFlagsStep(SiteId, VirtualPath, deployer.IisManager, deployer.FeatureClass));
            steps.Add(new CreateEventSourceStep("Obrotro Delivery Services", "Obrotro Receiver for Web"));
            steps.Add(new SetEventSourceStep(actualAppPoolAccount, installFolder, "web.config", "Obrotro Receiver for Web", "obrotro.deliveryservices/windowsEventLogger"));
            steps.Add(new CreateWebFolderStep(deployer.SiteId, deployer.VirtualPath, deployer.IisManager, IconCacheFolder, true));
            steps.Add(new CreateWebFolderStep(deployer.SiteId, deployer.VirtualPath, deployer.IisManager, TraceLogFolder, true));
            // Needs the application and its app pool from the earlier steps, since it reads the
            // pool account to grant folder access.
            steps.Add(new CreateClientsFolderVirtualDirectoryStep(deployer.SiteId, deployer.VirtualPath, deployer.IisManager));
            // This uses deployer.InstallFolder rather than the resolved installFolder, so an empty
            // value makes the constructor throw.
            steps.Add(new SetClientNamesStep(deployer.InstallFolder));
            var configPath = System.IO.Path.Combine(installFolder, "web.config");
            // Runs after the template files are copied, since it edits the copied web.config.
            steps.Add(new SetConfigurationAttributeToSecureRandomValueStep(configPath, AppShortcutsHmacElementXPath, AppShortcutsHmacKeyAttributeName));

            // Add configuration settings for application initialization if we're on Windows Server 2012 or above
            if ((Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2)
                || (Environment.OSVersion.Version.Major > 6))
            {
                steps.Add(new AddConfigurationStep(configPath, "/configuration/system.webServer", appInitializationConfig));
            }

            steps.Add(new SetRequestValidationModeStep(configPath, deployer.IisManager, actualAppPoolName));
            steps.Add(new ConfigurePerformanceSettingsStep(configPath));

            return steps;
        }

        /// <summary>
        ///  retracts the Web Receiver
        /// </summary>
        public override void Retract()
        {
            WebApplicationDeployer deployer = null;
            string appPool = null;
            try
            {
                Trace.WriteLine("WebReceiverInstance:Retract called.");
                IIISManager iisManager = IisManagerFactory.Create();
                FeatureClass classService = FrameworkController.GetClass(ClassType);
                deployer = new WebApplicationDeployer(classService, this, iisManager, SiteId, VirtualPath, Path);
                var application = deployer.IisManager.FindApplication(SiteId, VirtualPath);
                if (application != null)
                {
                    appPool = application.AppPool;
                }
                deployer.Steps = GetRetractSteps(deployer, appPool);
                deployer.Execute();
                IsDeployed = false;
            }
            catch (Exception e)
            {
                Trace.WriteLine("WebReceiverInstance:Retract failed due to exception: " + e);
                throw;
            }
            finally
            {
                // The pool is restarted even if retract fails, so other applications sharing it
                // are not left stopped.
                if (deployer != null && appPool != null)
                {
                    deployer.IisManager.StartApplicationPool(appPool);
                }
            }
        }

        /// <summary>
        /// Get the retract steps to deploy a WebApp on IIS7
        /// </summary>
        /// <param name="deployer">webapplication deployer</param>
        /// <param name="appPool">app pool name</param>
        /// <returns>Generic list containing deployemt steps</returns>
        public virtual List<DeploymentStep> GetRetractSteps(WebApplicationDeployer deployer, string appPool)
        {
            List<DeploymentStep> retractSteps = deployer.GetDefaultRetractSteps();
            int firstRetractStepIndex = 0;
            if (appPool != null)
            {
                // The app pool is stopped first so the folders and virtual directory are not in
                // use while they are removed.
                retractSteps.Insert(firstRetractStepIndex++, new StopApplicationPoolStep(deployer));
            }
            retractSteps.Insert(firstRetractStepIndex++, new RemoveWebFolderStep(deployer, AppDataFolder));
            // Insertions keep the order stop pool, remove App_Data, destroy /clients, followed by
            // the default retract steps.
            retractSteps.Insert(firstRetractStepIndex, new DestroyClientsFolderVirtualDirectoryStep(deployer.SiteId, deployer.VirtualPath,deployer.IisManager));
            return retractSteps;
        }

        /// <summary>
        /// checks whether the dictionary contains the key. If it does not, throws.
        /// </summary>
        /// <param name="data">the dictionary.</param>
        /// <param name="key">the key.</param>
        /// <exception cref="ArgumentOutOfRangeException">key.</exception>
        protected static void CheckContainsKey(IDictionary<string, string> data, string key)
        {
            if (!data.ContainsKey(key))
            {
                // The exception names the HMAC attribute constant instead of the missing key, so
                // the message does not say which key was absent.
                throw new ArgumentOutOfRangeException(AppShortcutsHmacKeyAttributeName);
            }
        }

        /// <summary>
        /// gets value of data for the specified key, or default value if key is not present in dictionary.
        /// </summary>
        /// <param name="data">the dictionary.</param>
        /// <param name="key">the key.</param>
        /// <param name="defaultValue">the default value.</param>
        /// <returns>string value.</returns>
        protected static string GetStringOrDefault(IDictionary<string, string> data, string key, string defaultValue)
        {
            // A key that is present but maps to null also yields the default.
            return data.ContainsKey(key) ? data[key] ?? defaultValue : defaultValue;
        }

        private void PopulateSiteData()
        {
            CheckContainsKey(Data, "SiteID");
            SiteId = Int64.Parse(Data["SiteID"]);

            CheckContainsKey(Data, "VirtualPath");
            VirtualPath = Data["VirtualPath"];
            if (!VirtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("VirtualPath");
            }
        }
    }
}
