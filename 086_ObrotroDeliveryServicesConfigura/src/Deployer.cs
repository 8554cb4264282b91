using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;

namespace Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance
{
    /// <summary>
    /// Defines the Configuration Replication agent deployment and retraction steps
    /// </summary>
    public class Deployer : FeatureDeployment
    {
        /// <summary>
        /// Initializing constructor.
        /// </summary>
        /// <param name="instance">The feature instance to be deployed</param>
        public Deployer(ConfigurationReplicationFeatureInstance instance)
            : this(instance, null, false)
        {
        }

        /// <summary>
        /// Initializing constructor.
        /// </summary>
        /// <param name="instance">The feature instance to be deployed</param>
        /// <param name="eventSourceName">event log details</param>
        /// <param name="startService">Flag indicating whether the service should be started</param>
        public Deployer(ConfigurationReplicationFeatureInstance instance, string eventSourceName, bool startService)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            this.DeployDirectory = instance.Path;
            if (string.IsNullOrEmpty(this.DeployDirectory))
            {
                throw new ArgumentOutOfRangeException("instance");
            }

            this.EventSourceName = eventSourceName;
            // A null or empty name means this deployment creates the default event source itself
            // and later points logging at it.
            this.CreateDefaultEventSource = string.IsNullOrEmpty(eventSourceName);

            this.StartService = startService;
            this.ServiceAccount = NTAccountExtensions.NetworkService;

            this.Instance = instance;
            // FeatureClass is dereferenced two lines later without a check, so the class lookup
            // must succeed for construction to complete.
            this.FeatureClass = this.Instance.FrameworkController.GetClass(this.Instance.ClassType);

            this.TemplateFolder = new DirectoryInfo(System.IO.Path.Combine(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles.Name));
            this.ServiceInstaller = System.IO.Path.Combine(this.DeployDirectory, Constants.ServiceExe);
            
            Trace.WriteLine("Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance.Deloyer.Deploy:");
            Trace.WriteLine(string.Format("\tFeatureClass: {0}", this.FeatureClass == null ? "null" : this.FeatureClass.Type.ToString()));
            Trace.WriteLine(string.Format("\tDeployDirectory: {0}", this.DeployDirectory));
            Trace.WriteLine(string.Format("\tEventSourceName: {0} ", this.EventSourceName));
            Trace.WriteLine(string.Format("\tCreateDefaultEventSource: {0}", this.CreateDefaultEventSource));
            Trace.WriteLine(string.Format("\tStartService: {0}", this.StartService));
            Trace.WriteLine(string.Format("\tTemplateFolder:  {0}", this.TemplateFolder.FullName));
        }

        /// <summary>
        /// Gets the service acccount name, which will be used for deploying windows service
        /// </summary>
        private static string WindowsServiceAccountName
        {
            get
            {
                // The per-service virtual account name, e.g. "NT
                // SERVICE\ObrotroConfigurationReplication", used for local group membership.
                return string.Format(@"NT SERVICE\{0}", Constants.WindowsServiceName);
            }
        }

        /// <summary>
        /// Gets/sets the feature instance
        /// </summary>
        private ConfigurationReplicationFeatureInstance Instance
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets file collection to use as file templates for
        /// the deployment
        /// </summary>
        private FeatureClass FeatureClass
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets the installation directory
        /// </summary>
        private string DeployDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets event source name
        /// </summary>
        private string EventSourceName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets a flag indicating if event source should be created by this process or not
        /// </summary>
        private bool CreateDefaultEventSource
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets flag to start service
        /// </summary>
        private bool StartService
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets folder that contains host configuration template
        /// </summary>
        private DirectoryInfo TemplateFolder
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets service installation executable
        /// </summary>
        private string ServiceInstaller
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets service account name
        /// </summary>
        private NTAccount ServiceAccount
        {
            get;
            set;
        }

        /// <summary>
        /// Configuration Replication deployment steps
        /// </summary>
        /// <returns>Collection of deployment steps</returns>
        public List<DeploymentStep> CreateDeploymentSteps()
        {
            Trace.WriteLine ("Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance.Deployer.Execute called");
            List<DeploymentStep> steps;

            List<DeploymentStep> deploymentSteps = new List<DeploymentStep>();
            // Runs first so that any earlier installation of the same service name is cleared
            // before the folder and files are replaced; the flag asks the step to retry on
            // failure.
            deploymentSteps.Add(new EnsureServiceNotInstalledStep(Constants.WindowsServiceName, /* retryIfFailed */ true));

            deploymentSteps.Add(new CreateDirectoryStep((this.DeployDirectory)));
            // The service account is granted read and execute on the folder before the service is
            // installed, so the installed service can load its files.
            deploymentSteps.Add(new GrantFolderPermissionStep(this.ServiceAccount, this.DeployDirectory, FileSystemRights.ReadAndExecute));
            deploymentSteps.Add(new CopyTemplateFilesStep(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles, this.DeployDirectory));
            // Installation must follow the file copy, since the service executable is taken from
            // the deploy folder.
            deploymentSteps.Add(new InstallServiceStep(this.ServiceInstaller, Constants.WindowsServiceName, Resources.ServiceDisplayName, Resources.ServiceDescription, this.ServiceAccount.ToString(), null));

            steps = deploymentSteps;

            // Logging steps are appended after installation because they edit the configuration
            // file that the copy step placed in the deploy folder.
            this.ConfigureLogging(steps);

            this.SetRequiredPermissionSteps(steps);

            // The start mode is set to delayed automatic only when starting is requested;
            // otherwise the installed service is left as registered.
            if (this.StartService)
            {
                // Start the service
                steps.Add(new SetServiceStartModeStep(Constants.WindowsServiceName, SetServiceStartModeStep.ServiceStartMode.DelayedAutomatic));
                steps.Add(new StartServiceStep(Constants.WindowsServiceName, Constants.StartTimeoutPeriod));
            }

            return steps;
        }

        /// <summary>
        /// Configuration Replication retraction steps
        /// </summary>
        /// <returns>Collection of retraction steps</returns>
        public List<DeploymentStep> CreateRetractSteps()
        {
            // Steps run roughly in reverse of deployment: group membership and firewall rule go
            // first, then the service, and the copied files last, after the service no longer uses
            // them.
            List<DeploymentStep> steps = new List<DeploymentStep>();
            steps.Add(new RemoveBuiltinUserfromLocalGroupStep(WindowsServiceAccountName, GetAdministratorsGroup()));
            steps.Add(new RemoveWindowsFirewallRuleStep(Constants.FirewallRuleName));
            steps.Add(new RemoveServiceStep(Constants.WindowsServiceName));
            steps.Add(new RemoveTemplateFilesStep(this.FeatureClass.TemplateFiles, this.DeployDirectory));
            return steps;
        }

        /// <summary>
        /// Set up the logging for the Configuration Replication agent
        /// </summary>
        /// <param name="steps">The deployment steps to be performed</param>
        private void ConfigureLogging(List<DeploymentStep> steps)
        {
            // if we are creating a default event source then add the step here
            if (this.CreateDefaultEventSource)
            {
                // The default source is created under the "Obrotro Delivery Services" log before
                // the configuration step names it.
                steps.Add(new CreateEventSourceStep("Obrotro Delivery Services", Resources.DefaultEventSourceName));
            }

            // Always remember to set the event source step regardless by calling SetEventSourceStep
            steps.Add(new SetEventSourceStep(
                this.ServiceAccount,
                this.DeployDirectory,
                Constants.ConfigurationFile,
                this.CreateDefaultEventSource ? Resources.DefaultEventSourceName : this.EventSourceName,
                "obrotro.deliveryservices/windowsEventLogger"));
        }

        /// <summary>
        /// Sets up the required permissions for the deployment.
        /// </summary>
        /// <param name="steps">The deployment steps to execute</param>
        private void SetRequiredPermissionSteps(List<DeploymentStep> steps)
        {
            // The per-service account, not the service's run account, is added to the local
            // administrators group; retraction removes the same name.
            steps.Add(new AddBuiltinUsertoLocalGroupStep(WindowsServiceAccountName, GetAdministratorsGroup()));

            // Firewall Rule
            // add it only if firewall service is enabled on the machine.
            if (WindowsFirewall.IsFirewallServiceEnabled())
            {
                // The firewall rule is added only when the firewall service is enabled when the
                // steps are built, yet retraction always tries to remove it.
                steps.Add(new AddWindowsFirewallRuleStep(Constants.FirewallRuleName, Resources.FirewallRuleDescription, ServiceInstaller));
            }
        }

        private static string GetAdministratorsGroup()
        {
            var adminGroup = NTAccountExtensions.LocalAdministratorsGroup;
            if (adminGroup!=null)
            {
                string groupName = adminGroup.ToString();
                // Strips the domain or machine prefix; for "BUILTIN\Administrators" this yields
                // "Administrators", and a name with no backslash is returned whole because IndexOf
                // gives -1.
                groupName = groupName.Substring(groupName.IndexOf(@"\") + 1);
                return groupName;
            }
            else
                throw new Exception(Resources.AdminGroupNotFoundError);
        }
    }
}
