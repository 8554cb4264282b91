/*
 * Stores a web application's site number, virtual path and friendly name as strings in the
 * instance data, and deploys or retracts that application through IIS. Deploy checks the input
 * data, confirms ASP.NET is enabled, resolves the install directory and hands everything to a
 * WebApplicationDeployer whose step list comes from the overridable GetDeploymentSteps. Only after
 * that deployer's Execute returns does Deploy record Path, ConfigLocation and IsDeployed. Retract
 * rebuilds a deployer from the stored SiteId, VirtualPath and Path and runs the steps from
 * GetRetractSteps. Exceptions raised during the IIS work are traced and rethrown.
 */
namespace Obrotro.DeliveryServices.Framework.Web.Feature.Web
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    using CoreUtilities;

    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Web.Deployment;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

    public class WebApplicationInstance : ConfigurableFeatureInstanceBase, IWebApplicationInstance
    {
        /// <summary>
        /// Data key for the friendly name; the getter returns an empty string when it is absent.
        /// </summary>
        private const string ServiceFriendlyNameKey = "Friendly Name";

        /// <summary>
        /// Framework property that ServiceBaseUrl combines with VirtualPath and that Deploy passes
        /// to the deployer.
        /// </summary>
        private const string HostBaseUrlKey = "HostBaseUrl";

        public WebApplicationInstance(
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
            get
            {
                // The stored text must be a whole number in long range, or long.Parse throws.
                return long.Parse(this.Data["SiteID"]);
            }
            set
            {
                this.Data["SiteID"] = value.ToString();
            }
        }

        public string VirtualPath
        {
            get
            {
                return this.Data["VirtualPath"];
            }
            set
            {
                this.Data["VirtualPath"] = value;
            }
        }

        public string InstallPath
        {
            get
            {
                // GetInstallPath is passed as the factory for a missing "Directory" entry, so this
                // getter can end up querying IIS.
                return this.Data.GetOrCreate("Directory", this.GetInstallPath);
            }
        }

        public string ServiceFriendlyName
        {
            get
            {
                return this.Data.GetOrDefault(ServiceFriendlyNameKey, string.Empty);
            }

            private set
            {
                this.Data[ServiceFriendlyNameKey] = value;
            }
        }

        public string ServiceRef
        {
            get
            {
                // Example: SiteId 1 and VirtualPath "/shop/api" give "1__shop_api", because each
                // '/' becomes '_' and the format adds its own '_' separator.
                return string.Format("{0}_{1}", this.SiteId, this.VirtualPath.Replace('/', '_'));
            }
        }

        public string ServiceBaseUrl
        {
            get
            {
                // The framework property is read again on every access rather than cached.
                string hostBase = this.FrameworkController.GetFrameworkProperty(HostBaseUrlKey);
                return HostnameUtilities.UrlCombine(hostBase, this.VirtualPath);
            }
        }

        public override void Deploy(IFeatureInstance parent, InstanceProperties data)
        {
            Dictionary<string, string> instanceData = data.InstanceData;

            // If the site was not specified throw an exception.
            CheckContainsKey(instanceData, "SiteID");
            // SiteId is written into Data before VirtualPath is checked, so a later validation
            // failure still leaves the new SiteId stored.
            this.SiteId = long.Parse(instanceData["SiteID"]);

            // If the virtual path was not specified throw an exception.
            CheckContainsKey(instanceData, "VirtualPath");
            this.VirtualPath = instanceData["VirtualPath"];

            // Malformed paths are rejected here, before any IIS manager is created.
            if (!this.VirtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("VirtualPath");
            }

            // Failures from here on are traced, then rethrown with "throw;", which keeps the
            // original stack trace.
            try
            {
                IIISManager iisManager = IisManagerFactory.Create();

                // Check if ASP.NET is enabled so we can throw a nice exception if isn't.
                if (!iisManager.GetAspNetEnabled())
                {
                    throw new AspNetNotAvailableException();
                }

                // EventSource and ApplicationPool are optional and are passed to the deployer as
                // read.
                string eventSource = instanceData.GetOrDefault("EventSource");
                string appPool = instanceData.GetOrDefault("ApplicationPool");
                string hostBaseUrl = this.FrameworkController.GetFrameworkProperty(HostBaseUrlKey);

                // An explicit Directory wins; otherwise IIS supplies the site's default path for
                // this virtual path. Either result must be a full local path, or the exception
                // carries the rejected value.
                string directory = instanceData.GetOrDefault("Directory") ?? this.GetInstallPath();
                if (!directory.IsFullLocalPath())
                {
                    throw new ArgumentOutOfRangeException("Directory", directory, string.Empty);
                }

                var defaultDocuments = instanceData.GetOrDefault("DefaultDocuments");
                // Example: "default.aspx,index.html" gives two entries, and spaces after commas
                // are kept. A null or empty value gives a null list.
                string[] defaultDocumentList = string.IsNullOrEmpty(defaultDocuments) ? null : defaultDocuments.Split(',');

                var featureClass = this.FrameworkController.GetClass(this.ClassType);
                var deployer = new WebApplicationDeployer(
                    featureClass, iisManager, this.SiteId, this.VirtualPath, directory, appPool, eventSource, hostBaseUrl, defaultDocumentList);
                // Steps must be assigned before Execute; derived classes change them by overriding
                // GetDeploymentSteps.
                deployer.Steps = this.GetDeploymentSteps(deployer);

                deployer.Execute();

                // These are set only after Execute returns, so a failed deploy leaves Path,
                // ConfigLocation and IsDeployed as they were. ConfigLocation becomes web.config
                // inside the chosen directory.
                this.Path = directory;

                this.ConfigLocation = System.IO.Path.Combine(directory, "web.config");
                this.ConfigTypeName = FeatureConfigurationType.Dotnet.ToString();
                this.IsDeployed = true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("WebApplicationInstance:Deploy failed due to exception: " + e);
                throw;
            }
        }

        public override void Retract()
        {
            try
            {
                Trace.WriteLine("WebApplicationInstance:Retract called.");

                IIISManager iisManager = IisManagerFactory.Create();
                FeatureClass thisFeatureClass = this.FrameworkController.GetClass(this.ClassType);
                // Retract uses the Path recorded by Deploy rather than recomputing InstallPath.
                var deployer = new WebApplicationDeployer(thisFeatureClass, this, iisManager, this.SiteId, this.VirtualPath, this.Path);
                deployer.Steps = this.GetRetractSteps(deployer);

                deployer.Execute();
                // Cleared only when every retract step runs without throwing.
                this.IsDeployed = false;
            }
            catch (Exception e)
            {
                Trace.WriteLine("WebApplicationInstance:Retract failed due to exception: " + e);
                throw;
            }
        }

        /// <summary>
        /// Overridable hook that returns the deployer's default steps; an override may return a
        /// different list.
        /// </summary>
        public virtual List<DeploymentStep> GetDeploymentSteps(WebApplicationDeployer deployer)
        {
            if (deployer == null)
            {
                throw new ArgumentNullException("deployer");
            }

            return deployer.GetDefaultDeploymentSteps();
        }

        public virtual List<DeploymentStep> GetRetractSteps(WebApplicationDeployer deployer)
        {
            if (deployer == null)
            {
                throw new ArgumentNullException("deployer");
            }

            return deployer.GetDefaultRetractSteps();
        }

        /// <summary>
        /// Creates a new IIS manager and looks the site up by SiteId on each call.
        /// </summary>
        private string GetInstallPath()
        {
            IIISManager iisManager = IisManagerFactory.Create();
            IWebSite site = iisManager.FindSite(this.SiteId);
            string siteDefinedPath = iisManager.GetDefaultFilePath(site, this.VirtualPath);
            return siteDefinedPath;
        }

        /// <summary>
        /// A null dictionary throws ArgumentNullException; a missing key throws
        /// ArgumentOutOfRangeException naming the parameter "key" rather than the missing key.
        /// </summary>
        private static void CheckContainsKey(IDictionary<string, string> data, string key)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            
            if (!data.ContainsKey(key))
            {
                throw new ArgumentOutOfRangeException("key");
            }
        }
    }
}
