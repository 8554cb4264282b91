/*
 * Builds the ordered step lists that install and remove the synchroniser feature on top of the
 * Subscription Store service host. The constructor finds the store's feature instance in the
 * framework registry and takes its deploy folder, so the synchroniser's files, configuration merge
 * and firewall rule all target the store's host directory and executable. CreateDeploymentSteps
 * and CreateRetractSteps each return a new list, which the caller assigns to Steps before calling
 * Execute from the FeatureDeployment base. The merge and unmerge steps are added only when the
 * matching config file exists in the feature class's admin folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.FeatureInstance
{
    public class Deployer : FeatureDeployment
    {
        private const string WindowsProcessActivationServiceName = "WAS";
        private const string WWWPublishingServiceName = "W3SVC";
        /// <summary>
        /// XPath to the dataStore element whose location attribute is pointed at the
        /// SynchronisationState subfolder of the deploy directory after the merge.
        /// </summary>
        private const string SynchronisationStateXPath = @"configuration/obrotro.deliveryservices/subscriptionsSynchronisation/localCluster/dataStore";
        private const string SyncLocationAttributeName = "location";
        private const string SyncLocationSubDirectory = "SynchronisationState";

        /// <summary>
        /// Fails fast: a null instance throws before the registry is read, a missing DeployFolder
        /// key throws ArgumentNullException naming that key, and an empty value throws
        /// ArgumentOutOfRangeException, so every later Path.Combine has a non-empty base.
        /// </summary>
        public Deployer(SubscriptionsSynchroniserFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            // The deploy folder is read from the Subscription Store feature instance rather than
            // this one, because the synchroniser is installed into the store's service host
            // directory.
            IFeatureInstance serviceInstanceProperties = GetServiceHostInstance();
            string deployDirecotyValue;
            if (!serviceInstanceProperties.Data.TryGetValue(Constants.DeployFolderKey, out deployDirecotyValue))
            {
                throw new ArgumentNullException(Constants.DeployFolderKey);
            }
            this.DeployDirectory = deployDirecotyValue;

            if (string.IsNullOrEmpty(this.DeployDirectory))
            {
                throw new ArgumentOutOfRangeException("instance");
            }
            
            this.Instance = instance;
            this.FeatureClass = this.Instance.FrameworkController.GetClass(this.Instance.ClassType);
            // Joins the feature class directory with the template folder's name; here it is only
            // traced, while the copy and remove steps take the directory and TemplateFiles
            // separately.
            this.TemplateFolder = new DirectoryInfo(Path.Combine(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles.Name));

            // Full path of the host executable, used as the program that the firewall rule applies
            // to.
            this.ServiceInstaller = Path.GetFullPath(Path.Combine(this.DeployDirectory, Constants.ServiceExe));

            System.Diagnostics.Trace.WriteLine("Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance.Deloyer.Deploy:");
            System.Diagnostics.Trace.WriteLine(string.Format("FeatureClass: {0}", this.FeatureClass == null ? "null" : this.FeatureClass.Type.ToString()));
            System.Diagnostics.Trace.WriteLine(string.Format("DeployDirectory: {0}", this.DeployDirectory));
            System.Diagnostics.Trace.WriteLine(string.Format("TemplateFolder: {0}", this.TemplateFolder.FullName));
        }
        
        private SubscriptionsSynchroniserFeatureInstance Instance { get; set; }

        private FeatureClass FeatureClass { get; set; }

        private string DeployDirectory { get; set; }

        private DirectoryInfo TemplateFolder { get; set; }

        private string ServiceInstaller { get; set; }

        public List<DeploymentStep> CreateDeploymentSteps()
        {
            System.Diagnostics.Trace.WriteLine("Obrotro.DeliveryServices.SubscriptionsSynchroniser.FeatureInstance.Deployer.Execute called");

            // Built first but added only after the merge step, so the location attribute is
            // written into the already merged config; for example, a DeployDirectory of C:\Deploy
            // gives a location of C:\Deploy\SynchronisationState.
            SetConfigurationAttributeStep setConfigAttributeStep = new SetConfigurationAttributeStep(
                Path.Combine(
                    this.DeployDirectory,
                    Constants.ConfigurationFile),
                SynchronisationStateXPath,
                SyncLocationAttributeName,
                Path.Combine(this.DeployDirectory, SyncLocationSubDirectory));

            // Template files are copied before any later step edits the configuration file in the
            // deploy folder.
            var result = new List<DeploymentStep>
                             {
                                 new CopyTemplateFilesStep(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles, this.DeployDirectory),
                                 new CreateLocalGroupStep(Constants.GroupName, Resources.ObrotroSubscriptionsSyncUsersGroupDescription)
                             };
            
            // The rule is added only when the firewall service is enabled, while retract removes
            // it in every case.
            if (WindowsFirewall.IsFirewallServiceEnabled())
            {
                result.Add(new AddWindowsFirewallRuleStep(Constants.FirewallRuleName, Resources.FirewallRuleDesription, ServiceInstaller));
            }

            var mergeFilePath = Path.Combine(this.FeatureClass.DirectoryPath, Constants.ConfigurationMergeFile);

            // Without the merge file, neither the merge step nor the attribute step is added.
            if (File.Exists(mergeFilePath))
            {
                result.Add(new MergeConfigurationStep(mergeFilePath, Path.Combine(this.DeployDirectory, Constants.ConfigurationFile), true));
                result.Add(setConfigAttributeStep);
            }
            return result;
        }

        public List<DeploymentStep> CreateRetractSteps()
        {
            // The same value is passed to all four service stop and start steps below.
            TimeSpan stopTimeout = TimeSpan.FromMinutes(-1);
            // W3SVC is stopped before WAS and WAS is started before W3SVC, because W3SVC depends
            // on WAS; this stop and start pair recycles the web services after the group and the
            // firewall rule are removed.
            var result = new List<DeploymentStep>
                             {
                                 new RemoveTemplateFilesStep(this.FeatureClass.TemplateFiles, this.DeployDirectory),
                                 new RemoveWindowsFirewallRuleStep(Constants.FirewallRuleName),
                                 new RemoveLocalGroupStep(Constants.GroupName),
                                 //Stop Websevice
                                 new StopServiceStep(WWWPublishingServiceName, stopTimeout),
                                 new StopServiceStep(WindowsProcessActivationServiceName, stopTimeout),
                                 //Start Websevice
                                 new StartServiceStep(WindowsProcessActivationServiceName, stopTimeout),
                                 new StartServiceStep(WWWPublishingServiceName, stopTimeout),
                             };

            var unmergeFilePath = Path.Combine(this.FeatureClass.DirectoryPath, Constants.ConfigurationUnMergeFile);

            // The unmerge runs last, after the web services are restarted, and only when the
            // feature class ships an unmerge file.
            if (File.Exists(unmergeFilePath))
            {
                result.Add(new MergeConfigurationStep(unmergeFilePath, Path.Combine(this.DeployDirectory, Constants.ConfigurationFile), true));
            }

            return result;
        }

        /// <summary>
        /// Returns the first registered feature instance whose class id equals the store service
        /// feature id, and throws FeatureInstanceNotFoundException instead of returning null, so
        /// the constructor can read Data directly; being static, it can be called without a
        /// Deployer.
        /// </summary>
        public static IFeatureInstance GetServiceHostInstance()
        {
            Guid storeServiceInstanceId = Guid.Parse(Constants.SubscriptionsStoreServiceFeatureId);
            IFeatureInstance result = Obrotro.DeliveryServices.Framework.Install.DSRegistry.GetRegistry().FrameworkController.FeatureInstances.FirstOrDefault(inst => inst.ClassType.Equals(storeServiceInstanceId));
            if (result == null)
            {
                throw new Framework.Feature.Exceptions.FeatureInstanceNotFoundException(storeServiceInstanceId);
            }
            return result;
        }
    }
}
