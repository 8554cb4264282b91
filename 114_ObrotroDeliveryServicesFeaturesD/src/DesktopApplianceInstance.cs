namespace Obrotro.DeliveryServices.Features.DesktopAppliance.Installer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Security.AccessControl;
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

    //-------------------------------------------------------------------------
    /// <summary>
    /// A step to handle removing a web folder (normally under the web root)
    /// </summary>
    public class RemoveWebFolderStep : DeploymentStep
    {
        protected string Folder { get; set; }
        protected WebApplicationDeployer Deployer { get; set; }

        //---------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the RemoveWebFolderStep class
        /// </summary>
        /// <param name="deployer">The web application deployer.</param>
        public RemoveWebFolderStep(WebApplicationDeployer deployer, string folder)
        {
            if (deployer == null)
            {
                throw new ArgumentNullException("deployer");
            }
            if (string.IsNullOrEmpty(folder))
            {
                throw new ArgumentNullException("folder");
            }

            this.Deployer = deployer;
            this.Folder = folder;
        }


        //---------------------------------------------------------------------
        /// <summary>
        /// Execute the command to remove the folder
        /// </summary>
        /// <param name="propertyBag"></param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            // The cast assumes the deployer's instance is configurable; any other instance type
            // fails here with InvalidCastException before anything is deleted.
            IConfigurableFeatureInstance instance = (IConfigurableFeatureInstance)Deployer.Instance;
            string instancePath = instance.Path;
            // Concatenation relies on trimming: with Path "C:\inetpub\app\" and Folder "\App_Data"
            // the trims give exactly one separator, "C:\inetpub\app\App_Data", which Path.Combine
            // would not do because a rooted second argument would discard the first.
            string pathToFolder = instancePath.TrimEnd('\\') + @"\" + Folder.TrimStart('\\');

            // A missing folder is only traced, not thrown, so retracting an instance whose
            // App_Data was already removed still lets the remaining retract steps run.
            if (Directory.Exists(pathToFolder))
            {
                Trace.WriteLine("Folder \"" + pathToFolder + "\" exists. Deleting..");
                // Delete the directory recursively:
                Directory.Delete(pathToFolder, true);
                Trace.WriteLine("Folder \"" + pathToFolder + "\" deleted.");
            }
            else
            {
                Trace.WriteLine("Folder \"" + pathToFolder + "\" was going to be deleted but does not exist!");
            }
        }
    }

    public class DesktopApplianceInstance : ConfigurableFeatureInstanceBase, IWebApplicationInstance
    {
        public const string AppDataFolder = "App_Data";
        public const string TraceLogFolder = @"App_Data\TraceLogFiles";

        private const string appInitializationConfig = @"
    <applicationInitialization skipManagedModules=""true"" >
      <add initializationPage=""/Home/Index"" />
    </applicationInitialization>";

        //---------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the DesktopApplianceInstance class
        /// </summary>
        /// <param name="id">The id of this feature instance.</param>
        /// <param name="classType">The type of this feature instance.</param>
        /// <param name="parent">The parent ID of this feature instance.</param>
        /// <param name="data">The data of this feature instance.</param>
        /// <param name="isDeployed">a flag indicating whether this feature instance
        /// has been deployed.</param>
        /// <param name="additionalDependencies">additional (not static) dependencies
        /// this feature instance has.</param>
        public DesktopApplianceInstance(
            Guid id,
            Guid classType,
            Guid parent,
            InstanceProperties data,
            bool isDeployed,
            IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        public long SiteId
        {
            get { return long.Parse(Data["SiteID"]); }
            set { Data["SiteID"] = value.ToString(); }
        }

        public string VirtualPath
        {
            get { return Data["VirtualPath"]; }
            set { Data["VirtualPath"] = value; }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Deploys this feature instance.
        /// On completion, the object's Path, ConfigPath, and ConfigTypeName are set.
        /// </summary>
        /// <param name="parent">the parent feature instance to this object.</param>
        /// <param name="data">The deployment data.</param>
        public override void Deploy(IFeatureInstance parent, InstanceProperties data)
        {
            // PopulateSiteData throws if SiteID or VirtualPath is absent, and long.Parse throws on
            // a non-numeric SiteID, so both are checked before any IIS work.
            PopulateSiteData();

            // This repeats the well-formedness check from PopulateSiteData.
            if (!VirtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("VirtualPath");
            }

            try
            {
                var winManager = IisManagerFactory.Create();

                // Fail early if the customer has not enabled ASP.NET. This is a major
                // failing because ASP.NET is critical to the functioning of CSI.

                if (!winManager.GetAspNetEnabled())
                {
                    throw new AspNetNotAvailableException();
                }

                string appPool = GetStringOrDefault(data.InstanceData, "ApplicationPool", null);
                // The default directory is only computed from the site, but it is evaluated even
                // when "Directory" is supplied, so FindSite runs either way.
                string folder = GetStringOrDefault(data.InstanceData, "Directory", winManager.GetDefaultFilePath(winManager.FindSite(SiteId), VirtualPath));
                if (!folder.IsFullLocalPath())
                {
                    throw new ArgumentOutOfRangeException("Directory", folder, string.Empty);
                }

                string[] defaultDocs = null;
                string docs = GetStringOrDefault(data.InstanceData, "DefaultDocuments", null);
                if (!string.IsNullOrEmpty(docs))
                {
                    // Entries are split on commas without trimming, so "a.htm, b.htm" yields "
                    // b.htm" with a leading space.
                    defaultDocs = docs.Split(',');
                }

                FeatureClass foundClass = FrameworkController.GetClass(ClassType);

                WebApplicationDeployer deployer =
                    new WebApplicationDeployer(
                        foundClass,
                        winManager,
                        SiteId,
                        VirtualPath,
                        folder,
                        appPool,
                        "Obrotro Desktop Appliance",
                        null,
                        defaultDocs);

                deployer.Steps = this.GetDeploymentSteps(deployer);

                deployer.Execute();

                // These are set only after every step succeeds; a failure leaves Path and
                // IsDeployed unchanged.
                Path = folder;
                ConfigLocation = System.IO.Path.Combine(folder, "web.config");
                ConfigTypeName = FeatureConfigurationType.FileSystem.ToString();
                IsDeployed = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("DesktopApplianceInstance:Deploy failed due to exception: " + ex);
                // Rethrowing with "throw;" keeps the original stack trace after logging.
                throw;
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Builds a list of deployment steps in the correct order
        /// </summary>
        /// <param name="deployer">the Deployer for the WebApp</param>
        /// <returns>the list of deployment steps</returns>
        public virtual List<DeploymentStep> GetDeploymentSteps(WebApplicationDeployer deployer)
        {
            List<DeploymentStep> steps = new List<DeploymentStep>();

            // An empty install folder falls back to the site's default file path, the same
            // fallback Deploy uses for "Directory".
            string installFolder = String.IsNullOrEmpty(deployer.InstallFolder)
                       ? deployer.IisManager.GetDefaultFilePath(
                           deployer.IisManager.FindSite(SiteId), VirtualPath)
                       : deployer.InstallFolder;

            // Create the web application
            steps.Add(new SetupWebApplicationStep(
                    SiteId,
                    VirtualPath,
                    deployer.IisManager,
                    installFolder,
                    deployer.DefaultDocuments));

            // If we're creating a default application pool, then we need to create
            // the app pool before configuring the physical settings.  We use a known
            // account to create the app pool.

            NTAccount createdUser = null;
            string appPoolName = deployer.AppPoolName;

            // With a default pool, the pool is created only when it does not yet exist, and
            // createdUser stays null if it already exists, so the event source step then receives
            // a null account.
            if (deployer.CreateDefaultAppPool)
            {
                appPoolName = AppPoolConstants.DEFAULT_APP_POOL_NAME;
                IAppPool defaultAppPool = deployer.IisManager.FindAppPool(
                    AppPoolConstants.DEFAULT_APP_POOL_NAME);
                if (defaultAppPool == null)
                {
                    NTAccount defaultUserAccount = new NTAccount(AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT);
                    // Verify runs now, while the list is being built, so a missing default account
                    // aborts before any step executes.
                    defaultUserAccount.Verify();

                    steps.Add(new CreateAppPoolStep(
                            deployer.IisManager,
                            AppPoolConstants.DEFAULT_APP_POOL_NAME,
                            defaultUserAccount,
                            AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT_PASSWORD));
                    createdUser = defaultUserAccount;
                }
            }
            else
            {
                // A named pool must already exist; this path never creates one, and its account
                // becomes the identity granted rights by later steps.
                IAppPool defaultAppPool = deployer.IisManager.FindAppPool(deployer.AppPoolName);
                if (defaultAppPool == null)
                {
                    AppPoolNotFoundException ex = new AppPoolNotFoundException();
                    ex.AppPoolName = deployer.AppPoolName;
                    throw ex;
                }
                defaultAppPool.Account.Verify();
                createdUser = defaultAppPool.Account;
            }

            // The pool must be assigned after any CreateAppPoolStep in the list, since assignment
            // needs the pool to exist.
            steps.Add(new SetAppPoolStep(
                    SiteId,
                    VirtualPath,
                    deployer.IisManager,
                    appPoolName));

            steps.Add(new SetASPNetWildcardMappingStep(
                    SiteId,
                    VirtualPath,
                    deployer.IisManager));

            // Copy the template files over from the install directory
            steps.Add(new CopyTemplateFilesStep(
                    deployer.FeatureClass.DirectoryPath,
                    deployer.FeatureClass.TemplateFiles,
                    installFolder));

            // Configure Windows authentication settings
            steps.Add(new SetIISAuthFlagsStep(
                    SiteId,
                    VirtualPath,
                    deployer.IisManager,
                    deployer.FeatureClass));

            // Create a new event source
            steps.Add(new CreateEventSourceStep(
                    "Obrotro Delivery Services",
                    "Obrotro Desktop Appliance"));
            steps.Add(new SetEventSourceStep(
                    createdUser,
                    installFolder,
                    "web.config",
                    "Obrotro Desktop Appliance",
                    "obrotro.deliveryservices/windowsEventLogger"));

            // Create our trace log subfolder
            steps.Add(new CreateWebFolderStep(deployer.SiteId, deployer.VirtualPath, deployer.IisManager, @"App_Data\TraceLogFiles", true));

            // Configure App Initialization
            string webConfigLocation = System.IO.Path.Combine(installFolder, "web.config");

            // And in this special case (App Initialization for DA), this only applies if it is 
            // the latest Windows api.
            // 
            // On WinXP / WS2k3x64 (iisv6), the Windows API version is 5.1 / 5.2 respectively
            // On Vista / Server 2008 (iisv7), the Windows API version is 6.0
            if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2 ||
                Environment.OSVersion.Version.Major > 6)
            {
                steps.Add(new AddConfigurationStep(
                        webConfigLocation,
                        "/configuration/system.webServer",
                        appInitializationConfig));
            }

            // Disable Validation.
            steps.Add(
                new SetRequestValidationModeStep(
                    webConfigLocation,
                    deployer.IisManager,
                    appPoolName));

            // Set up various performance settings.
            steps.Add(new ConfigurePerformanceSettingsStep(webConfigLocation));

            return steps;
        }

        /// <summary>
        /// Retracts this instance.
        /// </summary>
        public override void Retract()
        {
            WebApplicationDeployer deployer = null;
            string appPool = null;

            try
            {
                Trace.WriteLine("DesktopApplianceInstance:Retract called.");
                IIISManager iisManager = IisManagerFactory.Create();
                FeatureClass foundClass = FrameworkController.GetClass(ClassType);
                deployer = new WebApplicationDeployer(foundClass, this, iisManager, SiteId, VirtualPath, Path);

                // A missing application leaves appPool null, which both skips the stop step and
                // suppresses the restart in the finally block.
                IWebApplication app = deployer.IisManager.FindApplication(SiteId, VirtualPath);
                if (app != null)
                {
                    appPool = app.AppPool;
                }
                
                deployer.Steps = this.GetRetractSteps(deployer, appPool);
                deployer.Execute();
                
                IsDeployed = false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("DesktopApplianceInstance:Retract failed due to exception: " + ex);
                throw;
            }
            finally
            {
                // The pool is restarted whether retract succeeds or fails, because the stop step
                // shuts down a pool that other applications may share. It only runs when a pool
                // name was found, since otherwise no stop step was added.
                if (deployer != null && appPool != null)
                {
                    deployer.IisManager.StartApplicationPool(appPool);
                }
            }
        }

        /// <summary>
        /// Gets the retract steps.
        /// </summary>
        /// <param name="deployer">The deployer.</param>
        /// <param name="appPool">The app pool.</param>
        /// <returns></returns>
        public virtual List<DeploymentStep> GetRetractSteps(
            WebApplicationDeployer deployer, 
            string appPool)
        {
            List<DeploymentStep> steps = deployer.GetDefaultRetractSteps();

            int index = 0;
            if (appPool != null)
            {
                // We stop our appPool first of all (so that it is shut down before we try to delete anything)
                steps.Insert(index++, new StopApplicationPoolStep(deployer));
            }

            // We also want to remove our App_Data folder (before the default steps).
            steps.Insert(index, new RemoveWebFolderStep(deployer, DesktopApplianceInstance.AppDataFolder));

            return steps;
        }


        /// <summary>
        /// Checks the contains key. Throws an exception if not.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="key">The key.</param>
        protected static void CheckContainsKey(IDictionary<string, string> data, string key)
        {
            if (!data.ContainsKey(key))
            {
                throw new ArgumentOutOfRangeException("key");
            }
        }


        /// <summary>
        /// Gets the string value of specified key or returns the default value.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        protected static string GetStringOrDefault(IDictionary<string, string> data, string key, string defaultValue)
        {
            // A key that is present but mapped to null also yields the default, so callers cannot
            // tell absent from null.
            return (data.ContainsKey(key)) ? (data[key] ?? defaultValue) : defaultValue;
        }

        private void PopulateSiteData()
        {
            CheckContainsKey(Data, "SiteID");
            SiteId = long.Parse(Data["SiteID"]);
            CheckContainsKey(Data, "VirtualPath");
            VirtualPath = Data["VirtualPath"];
            
            if (!VirtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("VirtualPath");
            }
        }
    }

    /// <summary>
    /// Creates a folder within the website path.
    ///
    /// RollBack action: deletes the folder
    /// </summary>
    public class CreateWebFolderStep : DeploymentStep
    {
        protected bool AllowWrite { get; set; }
        protected string PathUnderRoot { get; set; }
        protected long SiteId { get; set; }
        protected string VirtualPath { get; set; }
        protected IIISManager IISManager { get; set; }
        protected string CreatedFolder { get; set; }

        /// <summary>
        /// Initializes a new instance of the CreateWebFolderStep class
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="virtualPath"></param>
        /// <param name="iisManager">The IIS manager controlling this application.</param>
        /// <param name="pathUnderRoot">The local folder under this application's root</param>
        /// <param name="allowWrite">A flag indicating whether the created folder should allow writes.
        /// Requires that the feature install account has FullControl for the folder's
        /// encapsulating directory</param>
        /// <exception cref="ArgumentNullException">Thrown if
        /// <paramref name="iisManager"/> is a null reference.</exception>
        /// <exception cref="ArgumentException">Thrown if
        /// <paramref name="pathUnderRoot"/> is a null reference.</exception>
        /// <exception cref="ArgumentException">Thrown if
        /// <paramref name="pathUnderRoot"/> is an empty string.</exception>
        /// <exception cref="MalformedVirtualPathException">Thrown if
        /// <paramref name="virtualPath"/> isn't a well formed virtual path.</exception>
        public CreateWebFolderStep(
            long siteId,
            string virtualPath,
            IIISManager iisManager,
            string pathUnderRoot,
            bool allowWrite)
        {
            if (pathUnderRoot == null)
            {
                throw new ArgumentOutOfRangeException("pathUnderRoot");
            }

            if (iisManager == null)
            {
                throw new ArgumentNullException("iisManager");
            }

            if (pathUnderRoot.Equals(string.Empty))
            {
                throw new ArgumentOutOfRangeException("pathUnderRoot");
            }

            // Leading separators are removed so "\App_Data" and "App_Data" build the same path
            // under the root.
            pathUnderRoot = pathUnderRoot.TrimStart(new[] { '\\', '/' });

            // A null virtualPath is passed to IsWellFormedVirtualPath; the result depends on that
            // extension.
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new MalformedVirtualPathException("virtualPath");
            }

            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
            PathUnderRoot = pathUnderRoot;
            AllowWrite = allowWrite;
        }

        /// <summary>
        /// Execute the creation of the folder
        /// </summary>
        /// <param name="propertyBag"></param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            IWebApplication app = IISManager.FindApplication(SiteId, VirtualPath);

            if (app == null)
            {
                throw new WebApplicationNotFoundException(
                    "Could not find web app to add folder for site " + SiteId + " and virtual path \"" + VirtualPath + "\"");
            }
            string rootFolder = app.Folder;

            Trace.WriteLine("Found web app with folder \"" + rootFolder + "\"");

            string pathToFolder = rootFolder.TrimEnd(new[] { '\\', '/' }) + @"\" + PathUnderRoot;

            if (!Directory.Exists(pathToFolder))
            {
                Trace.WriteLine("Creating folder \"" + pathToFolder + "\"");
                Directory.CreateDirectory(pathToFolder);
                // CreatedFolder is set only when this step created the folder, so rollback never
                // deletes a folder that already existed.
                CreatedFolder = pathToFolder;
                Trace.WriteLine("Created folder \"" + pathToFolder + "\"");
            }
            else
            {
                Trace.WriteLine("Folder \"" + pathToFolder + "\" already exists!");
            }

            if (!AllowWrite)
            {
                return;
            }

            // The access rule is built from this pool's account; Execute assumes FindAppPool
            // returns a pool for the app's pool name.
            var appPool = IISManager.FindAppPool(app.AppPool);

            Trace.WriteLine("AppPool " + app.AppPool + " account is " +
                              appPool.Account.Value);

            // grant write permission
            DirectorySecurity directorySecurity = Directory.GetAccessControl(pathToFolder);

            Trace.WriteLine(
                "Current security descriptor for file \"" + pathToFolder +
                "\" is (" + directorySecurity.GetSecurityDescriptorSddlForm(AccessControlSections.All) + ")");

            FileSystemAccessRule accessRule = new FileSystemAccessRule(
                appPool.Account,
                FileSystemRights.WriteData |
                FileSystemRights.AppendData |
                FileSystemRights.WriteExtendedAttributes |
                FileSystemRights.DeleteSubdirectoriesAndFiles |
                FileSystemRights.WriteAttributes,
                AccessControlType.Allow);

            // AddAccessRule merges into the existing descriptor, keeping the inherited and
            // explicit entries logged above.
            directorySecurity.AddAccessRule(accessRule);

            Trace.WriteLine(
                "Setting security descriptor on file \"" + pathToFolder +
                "\" to (" + directorySecurity.GetSecurityDescriptorSddlForm(AccessControlSections.All) + ")");

            Directory.SetAccessControl(pathToFolder, directorySecurity);

            Trace.WriteLine("Security descriptor has been set");
        }

        /// <summary>
        /// Rollback swallows every exception so one failed deletion does not stop the remaining
        /// steps from rolling back.
        /// </summary>
        public override void RollBack()
        {
            try
            {
                if (!string.IsNullOrEmpty(CreatedFolder) && Directory.Exists(CreatedFolder))
                {
                    Trace.WriteLine("CreateWebFolderStep:Rollback deleting folder \"" + CreatedFolder + "\"");
                    Directory.Delete(CreatedFolder, true);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("CreateWebFolderStep:Rollback caught exception which is being ignored:" + ex);
            }
        }
    }
}
