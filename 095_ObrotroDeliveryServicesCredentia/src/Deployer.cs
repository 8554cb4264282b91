using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Utilities;


namespace Obrotro.DeliveryServices.CredentialWallet.FeatureInstance
{
    /// <summary>
    /// Builds the ordered list of steps that install or remove the credential wallet service.
    /// Execute runs them in list order.
    /// </summary>
    public class Deployer: FeatureDeployment
    {
        public Deployer(CredentialWalletFeatureInstance instance):
            this(instance, null, false, false)
        {
        }

        public Deployer(CredentialWalletFeatureInstance instance, string eventSourceName, bool startService, bool cluster)
        {
            if (null == instance)
            {
                throw new ArgumentNullException("instance");
            }

            // The instance's Path must already be set, which Deploy does before it creates the
            // Deployer. An empty path throws ArgumentOutOfRangeException.
            DeployDirectory           = instance.Path;
            if (string.IsNullOrEmpty(DeployDirectory))
            {
                throw new ArgumentOutOfRangeException("instance");
            }

            EventSourceName           = eventSourceName;
            // A null or empty source name selects the default event source, which ConfigureLogging
            // creates and then writes into the config.
            CreateDefaultEventSource  = string.IsNullOrEmpty(eventSourceName);
            StartService              = startService;
            // The service runs as NetworkService. The same account is given read and execute
            // rights on the folder and the event source setting.
            ServiceAccount            = NTAccountExtensions.NetworkService;
            Cluster                   = cluster;

            Instance                  = instance;
            // This dereferences the class before the null check in the trace below, so a null
            // class fails here first.
            FeatureClass              = Instance.FrameworkController.GetClass(Instance.ClassType);
            TemplateFolder            = new DirectoryInfo(Path.Combine(FeatureClass.DirectoryPath, FeatureClass.TemplateFiles.Name));
            ServiceInstaller          = Path.Combine(DeployDirectory, Constants.ServiceExe);

            Trace.WriteLine("Obrotro.DeliveryServices.CredentialWallet.FeatureInstance.Deloyer.Deploy:");
            Trace.WriteLine(string.Format("\tFeatureClass: {0}", (null == FeatureClass ? "null" : FeatureClass.Type.ToString())));
            Trace.WriteLine(string.Format("\tDeployDirectory: {0}", DeployDirectory));
            Trace.WriteLine(string.Format("\tEventSourceName: {0} ", EventSourceName));
            Trace.WriteLine(string.Format("\tCreateDefaultEventSource: {0}", CreateDefaultEventSource));
            Trace.WriteLine(string.Format("\tStartService: {0}", StartService));
            Trace.WriteLine(string.Format("\tCluster: {0}", Cluster));
            Trace.WriteLine(string.Format("\tTemplateFolder: {0}", TemplateFolder.FullName));
        }

        private const string WindowsProcessActivationServiceName = "WAS";
        private const string WWWPublishingServiceName = "W3SVC";
        private CredentialWalletFeatureInstance Instance { get; set; }
        private FeatureClass FeatureClass { get; set; }

        private string DeployDirectory { get; set; }
        private string EventSourceName { get; set; }

        private bool CreateDefaultEventSource { get; set; }
        private bool StartService { get; set; }
        private bool Cluster { get; set; }

        private DirectoryInfo TemplateFolder { get; set; }
        private string ServiceInstaller { get; set; }
        private NTAccount ServiceAccount { get; set; }

        /// <summary>
        /// Sets up all the steps necessary to install the credential wallet service
        /// </summary>
        /// <returns>An list of deployment steps used to deploy the servcie</returns>
        public List<DeploymentStep> CreateDeploymentSteps()
        {
            Trace.WriteLine("Obrotro.DeliveryServices.CredentialWallet.FeatureInstance.Deployer.Execute called");

            List<DeploymentStep> steps = new List<DeploymentStep>();

            // Create the groups used for access control to this instance of the CW service.
            steps.Add(new CreateLocalGroupStep(Constants.ReadAccessGroupName, Properties.Resources.CWReadGroupDescription));
            // The groups are created first so that the access groups exist before the service that
            // uses them is installed.
            steps.Add(new CreateLocalGroupStep(Constants.WriteAccessGroupName, Properties.Resources.CWWriteGroupDescription));

            // We will ensure there isn't a service using our Windows Service name, we don't want to overwrite somebody elses service.
            steps.Add(new EnsureServiceNotInstalledStep(Constants.CredentialWalletWindowsServiceName, true));

            // Create the instance directory and set up the correct ACLs.
            steps.Add(new CreateDirectoryStep(DeployDirectory));
            // The service account needs to read and run the files in the folder, or the service
            // cannot start.
            steps.Add(new GrantFolderPermissionStep(ServiceAccount, DeployDirectory, FileSystemRights.ReadAndExecute));

            // Copy over the files needed for the service.
            steps.Add(new CopyTemplateFilesStep(FeatureClass.DirectoryPath, FeatureClass.TemplateFiles, DeployDirectory));

            // Install the service.
            steps.Add(new InstallServiceStep(
                ServiceInstaller,
                Constants.CredentialWalletWindowsServiceName,
                Properties.Resources.ServiceDisplayName,
                Properties.Resources.ServiceDescription,
                ServiceAccount.ToString(),
                null));

            // PNRS must be running in order for WCF calls between CWS instances to function, if its available we specify it as a dependency.
            if (ServiceUtilities.IsServiceInstalled(Constants.PNRSWindowsServiceName))
            {
                // The dependency is set only when PNRS is present at deploy time. Installing PNRS
                // later does not add it.
                steps.Add(new SetServiceDependencyStep(Constants.CredentialWalletWindowsServiceName, new List<string>{Constants.PNRSWindowsServiceName}));
            }

            // We need to add an exception to the firewall for WCF calls to succeed between CWS instances if firewalls are enabled on the machines.
            if (Cluster && WindowsFirewall.IsFirewallServiceEnabled())
            {
                steps.Add(new AddWindowsFirewallRuleStep(
                    Constants.FirewallRuleName,
                    Properties.Resources.FirewallRuleDesription,
                    ServiceInstaller));
            }

            // The event source has to be registered and written into the config before the service
            // first starts.
            ConfigureLogging(steps);

            // We start automatic delayed so that PNRS (and other services) are fully started before CWS.
            steps.Add(new SetServiceStartModeStep(Constants.CredentialWalletWindowsServiceName, SetServiceStartModeStep.ServiceStartMode.AutomaticDelayed));

            if (StartService)
            {
                // The start step comes last so that the dependency, firewall rule, logging and
                // start mode are all in place first.
                steps.Add(new StartServiceStep(Constants.CredentialWalletWindowsServiceName, Constants.StartTimeoutPeriod));
            }

            return steps;
        }

        /// <summary>
        /// Sets up steps to uninstall the credential wallet service
        /// </summary>
        /// <returns>An list of deployment steps used to remove the service</returns>
        public List<DeploymentStep> CreateRetractSteps()
        {
            // This negative span is passed as the timeout to each stop and start step below.
            TimeSpan VeryShort    = TimeSpan.FromMinutes(-1);
            List<DeploymentStep> steps = new List<DeploymentStep>();

            // The service is removed before its files, so the executable is no longer registered
            // when those files are deleted.
            steps.Add(new RemoveServiceStep(Constants.CredentialWalletWindowsServiceName));

            // Remove the extra files placed in the install folder.
            steps.Add(new RemoveTemplateFilesStep(FeatureClass.TemplateFiles, DeployDirectory));
            // Added without the cluster or firewall checks that deployment uses, so removal is
            // attempted even when no rule was created.
            steps.Add(new RemoveWindowsFirewallRuleStep(Constants.FirewallRuleName));

            // Remove the groups used for access control to the CWS instance.
            steps.Add(new RemoveLocalGroupStep(Constants.ReadAccessGroupName));
            steps.Add(new RemoveLocalGroupStep(Constants.WriteAccessGroupName));
            
            // We need to restart W3SVC and WAS after removing event sources to ensure that we can release the Event Source Registry lock.
            steps.Add(new StopServiceStep(WWWPublishingServiceName, VeryShort));
            // W3SVC is stopped before WAS and started after it, so the web service never runs
            // without the activation service.
            steps.Add(new StopServiceStep(WindowsProcessActivationServiceName, VeryShort));
            steps.Add(new StartServiceStep(WindowsProcessActivationServiceName, VeryShort));
            steps.Add(new StartServiceStep(WWWPublishingServiceName, VeryShort));

            return steps;
        }

        private void ConfigureLogging(List<DeploymentStep> steps)
        {
            if (CreateDefaultEventSource)
            {
                // The default source is registered under the "Obrotro Delivery Services" log. A
                // custom source name is used as given and is never created here.
                steps.Add(new CreateEventSourceStep("Obrotro Delivery Services", Properties.Resources.DefaultEventSourceName));
            }

            // The configuration file name is repeated here as a literal, so it has to stay in step
            // with Constants.ConfigurationFile.
            steps.Add(new SetEventSourceStep(ServiceAccount, DeployDirectory, "Obrotro.DeliveryServices.CredentialWallet.ServiceHost.exe.config", CreateDefaultEventSource ? Properties.Resources.DefaultEventSourceName : EventSourceName, "obrotro.deliveryservices/windowsEventLogger"));
        }
    }
}
