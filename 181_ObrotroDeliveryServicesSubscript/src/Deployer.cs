/*
 * Builds the ordered lists of deployment steps that install or remove the subscriptions store
 * Windows service; the caller assigns a list to Steps and then calls Execute. The constructor
 * reads the deploy path and feature class from the instance and fixes the service account,
 * template folder and executable path, which both step builders reuse. CreateDeploymentSteps
 * creates the access group, ensures the service is not already installed, copies templates,
 * installs the service, and then appends optional dependency, firewall, logging and start steps.
 * CreateRetractSteps undoes these and restarts the IIS services.
 */
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance
{
    public class Deployer : FeatureDeployment
    {
        /// <summary>
        /// Windows service names of the process activation service and the web publishing service,
        /// which are restarted at the end of a retract.
        /// </summary>
        private const string WindowsProcessActivationServiceName = "WAS";
        private const string WWWPublishingServiceName = "W3SVC";

        /// <summary>
        /// Used by Retract: a null event source means CreateDefaultEventSource is true, and the
        /// service is not started.
        /// </summary>
        public Deployer(SubscriptionsStoreServiceFeatureInstance instance)
            : this(instance, null, false) {}

        public Deployer(SubscriptionsStoreServiceFeatureInstance instance, string eventSourceName, bool startService)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // Path must already be set, as Deploy does from DeployFolder; an empty path throws
            // ArgumentOutOfRangeException here.
            DeployDirectory = instance.Path;
            if (string.IsNullOrEmpty(DeployDirectory))
            {
                throw new ArgumentOutOfRangeException("instance");
            }

            EventSourceName = eventSourceName;
            // A null or empty name switches ConfigureLogging to creating and using the default
            // event source; passing null gives CreateDefaultEventSource = true.
            CreateDefaultEventSource = string.IsNullOrEmpty(eventSourceName);
            StartService = startService;
            // The service is installed to run as Network Service, and the same account is passed
            // to SetEventSourceStep.
            ServiceAccount = NTAccountExtensions.NetworkService;

            Instance = instance;
            FeatureClass = instance.FrameworkController.GetClass(instance.ClassType);
            // Template files live in the subfolder of the feature class directory named by
            // TemplateFiles.
            TemplateFolder = new DirectoryInfo(Path.Combine(FeatureClass.DirectoryPath, FeatureClass.TemplateFiles.Name));

            ServiceInstaller = Path.Combine(DeployDirectory, Constants.ServiceExe);

            Trace.WriteLine("Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance.Deloyer.Deploy:");
            Trace.WriteLine(String.Format("\tFeatureClass: {0}", (FeatureClass == null ? "null" : FeatureClass.Type.ToString())));
            Trace.WriteLine(String.Format("\tDeployDirectory: {0}", DeployDirectory));
            Trace.WriteLine(String.Format("\tEventSourceName: {0} ", EventSourceName));
            Trace.WriteLine(String.Format("\tCreateDefaultEventSource: {0}", CreateDefaultEventSource));
            Trace.WriteLine(String.Format("\tStartService: {0}", StartService));
            Trace.WriteLine(String.Format("\tTemplateFolder: {0}", TemplateFolder.FullName));
        }

        private SubscriptionsStoreServiceFeatureInstance Instance { get; set; }
        private FeatureClass FeatureClass { get; set; }
        private string DeployDirectory { get; set; }
        private string EventSourceName { get; set; }
        private bool CreateDefaultEventSource { get; set; }
        private bool StartService { get; set; }
        private DirectoryInfo TemplateFolder { get; set; } // Template folder in packaging
        private string ServiceInstaller { get; set; }
        private NTAccount ServiceAccount { get; set; }

        public List<DeploymentStep> CreateDeploymentSteps()
        {
            Trace.WriteLine("Obrotro.DeliveryServices.CredentialWallet.FeatureInstance.Deployer.Execute called");

            // Virtual service account built from the service name, NT
            // Service\ObrotroSubscriptionsStore, which is granted full control of the deploy
            // folder once the service exists.
            var subscriptionsStoreWindowsServiceAccount = new NTAccount(String.Format(@"NT Service\{0}", Constants.SubscriptionStoreWindowsServiceName));

            // The directory must exist before templates are copied into it, and the service must
            // be installed before the folder grant and the later dependency, start-mode and start
            // steps refer to it.
            var result = new List<DeploymentStep>
                       {
                           // Creates the local user group for access to the service
                           new CreateLocalGroupStep(Constants.AccessGroupName, Resources.AccessGroupDescription),

                           // Ensure any earlier install/partial uninstall cleaned DeployDirectory before re-attempting a deploy.
                           new EnsureServiceNotInstalledStep(Constants.SubscriptionStoreWindowsServiceName, true),

                           new CreateDirectoryStep(DeployDirectory),
                           new CopyTemplateFilesStep(FeatureClass.DirectoryPath, FeatureClass.TemplateFiles, DeployDirectory),
                           new InstallServiceStep(ServiceInstaller, Constants.SubscriptionStoreWindowsServiceName,
                               Resources.ServiceDisplayName, Resources.ServiceDescription, ServiceAccount.ToString(), null),
                            // windows service has full control over its folder
                           new GrantFolderPermissionStep(subscriptionsStoreWindowsServiceAccount, DeployDirectory, FileSystemRights.FullControl)
                       };

            // only set dependency on peer resolution if peer resolution service is installed
            if (ServiceUtilities.IsServiceInstalled(Constants.PNRSWindowsServiceName))
            {
                // The check runs when the steps are built, not when they execute, so the
                // dependency reflects whether the peer resolution service was installed at that
                // moment.
                result.Add(new SetServiceDependencyStep(Constants.SubscriptionStoreWindowsServiceName, new List<string> {Constants.PNRSWindowsServiceName}));
            }

            if (WindowsFirewall.IsFirewallServiceEnabled())
            {
                // The rule is only added when the firewall service is enabled at build time;
                // retract removes it either way.
                result.Add(new AddWindowsFirewallRuleStep(Constants.FirewallRuleName, Resources.FirewallRuleDesription, ServiceInstaller));
            }

            // Logging steps are appended after the copy and install steps and before any start
            // steps, so the event source is configured before the service can start.
            ConfigureLogging(result);

            if (StartService)
            {
                // Start mode becomes delayed automatic start, and the service is then started with
                // up to StartTimeoutPeriod to come up.
                result.Add(new SetServiceStartModeStep(Constants.SubscriptionStoreWindowsServiceName,
                    SetServiceStartModeStep.ServiceStartMode.AutomaticDelayedStart));
                result.Add(new StartServiceStep(Constants.SubscriptionStoreWindowsServiceName, Constants.StartTimeoutPeriod));
            }

            return result;
        }

        /// <summary>
        /// Builds the removal steps without reading EventSourceName or StartService, so the
        /// single-argument constructor is enough. The IIS services are stopped web publishing first
        /// and restarted activation first, because W3SVC depends on WAS.
        /// </summary>
        public List<DeploymentStep> CreateRetractSteps()
        {
            var stopTimeoutPeriod = TimeSpan.FromMinutes(-1);
            // The service is removed before its folder contents are deleted; both file steps
            // target DeployDirectory, taking its subdirectories and the files listed in
            // TemplateFiles.
            return new List<DeploymentStep>
                       {
                           // Remove the service from Windows service management
                           new RemoveServiceStep(Constants.SubscriptionStoreWindowsServiceName),

                           // Remove files installed with the feature
                           new RemoveSubDirectoriesStep(DeployDirectory),
                           new RemoveTemplateFilesStep(FeatureClass.TemplateFiles, DeployDirectory),

                           // may not be installed, but no harm in removing the rule.
                           new RemoveWindowsFirewallRuleStep(Constants.FirewallRuleName),

                           // delete local usergroup.
                           new RemoveLocalGroupStep(Constants.AccessGroupName),

                           // stop/start IIS services in order
                           new StopServiceStep(WWWPublishingServiceName, stopTimeoutPeriod),
                           new StopServiceStep(WindowsProcessActivationServiceName, stopTimeoutPeriod),
                           new StartServiceStep(WindowsProcessActivationServiceName, stopTimeoutPeriod),
                           new StartServiceStep(WWWPublishingServiceName, stopTimeoutPeriod),
                       };
        }

        /// <summary>
        /// When no event source name was given, a default event source is created first and its
        /// name is written to config; otherwise the given name is written as is, and no source is
        /// created.
        /// </summary>
        private void ConfigureLogging(List<DeploymentStep> steps)
        {
            // If create default event source/log then do it
            if (CreateDefaultEventSource)
            {
                steps.Add(new CreateEventSourceStep("Obrotro Delivery Services", Resources.DefaultEventSourceName));
            }

            // set up event source for service in it's config
            steps.Add(new SetEventSourceStep(ServiceAccount, DeployDirectory, Constants.ConfigurationFile,
                (CreateDefaultEventSource) ? Resources.DefaultEventSourceName : EventSourceName,
                "obrotro.deliveryservices/windowsEventLogger"));
        }
    }
}
