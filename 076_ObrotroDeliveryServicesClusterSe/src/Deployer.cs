using Obrotro.DeliveryServices.ClusterService.FeatureInstance.Properties;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

using IOPath = System.IO.Path;

namespace Obrotro.DeliveryServices.ClusterService.FeatureInstance
{
    // Resolve ambituity with FeatureInstance namespace
    using FeatureClass = Obrotro.DeliveryServices.Framework.Feature.FeatureClass;
    using Path = System.IO.Path;

    /// <summary>
    /// This class uses the FeatureDeployment functionality to deploy the cluster service
    /// </summary>
    public class Deployer : FeatureDeployment
    {
        /// <summary>
        /// Gets the name of the Windows service account for the cluster service
        /// </summary>
        private static string WindowsServiceAccountName
        {
            get
            {
                // Gives "NT SERVICE\ObrotroClusterService", the account name used by the
                // administrators group add and remove steps.
                return string.Format(@"{0}\{1}", "NT SERVICE", Constants.WindowsServiceName);
            }
        }

        ClusterServiceFeatureInstance Instance
        {
            get;
            set;
        }

        FeatureClass FeatureClass
        {
            get;
            set;
        }

        /// <summary>
        /// Where should the files be installed?
        /// </summary>
        string DeployDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// What is the name of the event source we should user for logging?
        /// </summary>
        string EventSourceName
        {
            get;
            set;
        }

        bool CreateDefaultEventSource
        {
            get;
            set;
        }

        /// <summary>
        /// Should the service be automatically started or not?
        /// </summary>
        bool StartService
        {
            get;
            set;
        }

        /// <summary>
        /// Where should we look for the template files?
        /// </summary>
        DirectoryInfo TemplateFolder
        {
            get;
            set;
        }

        string ServiceInstaller
        {
            get;
            set;
        }

        NTAccount ServiceAccount
        {
            get;
            set;
        }

        public Deployer(ClusterServiceFeatureInstance instance)
            : this(instance, null, false)
        {
        }

        /// <summary>
        /// Throws if the instance has no Path, so Deploy must assign Path before constructing this.
        /// </summary>
        public Deployer(ClusterServiceFeatureInstance instance, string eventSourceName, bool startService)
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
            // An empty name counts as not supplied, so the default source is created instead.
            this.CreateDefaultEventSource = string.IsNullOrEmpty(eventSourceName);
            this.StartService = startService;
            // Files, the install step and the event source step all use NetworkService, not the NT
            // SERVICE account.
            this.ServiceAccount = Framework.Deployment.Utilities.NTAccountExtensions.NetworkService;
            this.Instance = instance;
            // FeatureClass is dereferenced on the next line, so a null class throws here before
            // the null check in the trace below runs.
            this.FeatureClass = this.Instance.FrameworkController.GetClass(this.Instance.ClassType);
            this.TemplateFolder = new DirectoryInfo(Path.Combine(FeatureClass.DirectoryPath, FeatureClass.TemplateFiles.Name));
            this.ServiceInstaller = Path.Combine(DeployDirectory, Constants.ServiceExe);

            // Write debug messages
            Trace.WriteLine("[Obrotro.DeliveryServices.ClusterService.FeatureInstance.Deloyer::Deploy]");
            Trace.WriteLine(string.Format("\tFeatureClass: {0}", FeatureClass == null ? "null" : FeatureClass.Type.ToString()));
            Trace.WriteLine(string.Format("\tDeployDirectory: {0}", this.DeployDirectory));
            Trace.WriteLine(string.Format("\tEventSourceName: {0} ", this.EventSourceName));
            Trace.WriteLine(string.Format("\tCreateDefaultEventSource: {0}", this.CreateDefaultEventSource));
            Trace.WriteLine(string.Format("\tStartService: {0}", this.StartService));
            Trace.WriteLine(string.Format("\tTemplateFolder:  {0}", this.TemplateFolder.FullName));
        }

        /// <summary> 
        /// Configures the cluster service deployment steps 
        /// </summary>
        public List<DeploymentStep> CreateDeploymentSteps()
        {
            Trace.WriteLine("[Obrotro.DeliveryServices.ClusterService.FeatureInstance.Deployer::Execute] Called");

            // This is the list of deployment steps
            List<DeploymentStep> operations;

            // This is the default list of steps
            List<DeploymentStep> defaultList = new List<DeploymentStep>();

            // Make sure the service is not installed.
            defaultList.Add(new EnsureServiceNotInstalledStep(Constants.WindowsServiceName, true));

            // Ensure the deployment directory path exists        
            defaultList.Add(new CreateDirectoryStep(DeployDirectory));

            // Grant file access to network service
            defaultList.Add(new GrantFolderPermissionStep(ServiceAccount, DeployDirectory, FileSystemRights.ReadAndExecute));

            // Deploy the template files
            defaultList.Add(new CopyTemplateFilesStep(FeatureClass.DirectoryPath, FeatureClass.TemplateFiles, DeployDirectory));

            // Install the service
            defaultList.Add(new InstallServiceStep(ServiceInstaller, Constants.WindowsServiceName, Resources.ServiceDisplayName, Resources.ServiceDescription, ServiceAccount.ToString(), null));

            // Order matters: the service must be absent before files are copied and installed,
            // logging setup edits the copied config file, and start mode and start come last after
            // permissions and the firewall rule exist.
            operations = defaultList;

            // Configure logging
            ConfigureLogging(operations);

            // Set required permissions
            SetRequiredPermissionSteps(operations);

            // Configure to start automatically
            if (StartService == true)
            {
                // Only when StartService is true; otherwise the service is installed with whatever
                // start mode the install step leaves.
                operations.Add(new SetServiceStartModeStep(Constants.WindowsServiceName, SetServiceStartModeStep.ServiceStartMode.Automatic));
                // Waits up to StartTimeoutPeriod, 300 seconds, for the service to start.
                operations.Add(new StartServiceStep(Constants.WindowsServiceName, Constants.StartTimeoutPeriod));
            }

            return operations;
        }

        /// <summary> 
        /// Returns the retract steps that should be taken in response to this feature being retracted.
        /// </summary>
        /// <returns>A collection of deployment steps to carry out</returns>
        public List<DeploymentStep> CreateRetractSteps()
        {
            // Steps run in reverse of deployment: group membership and firewall rule go first,
            // then the service, then its files. The event source is not removed.
            List<DeploymentStep> steps = new List<DeploymentStep>();

            // Remove the builtin account from local groups
            steps.Add(new RemoveBuiltinUserfromLocalGroupStep(Deployer.WindowsServiceAccountName, GetAdministratorsGroup()));

            // Remove the firewall rule that was added for this service
            steps.Add(new RemoveWindowsFirewallRuleStep(Constants.FirewallRuleName));

            // Remove the cluster service
            steps.Add(new RemoveServiceStep(Constants.WindowsServiceName));

            // Remove template files for this service
            steps.Add(new RemoveTemplateFilesStep(FeatureClass.TemplateFiles, DeployDirectory));

            return steps;
        }
       
        // This configuration step will set up the event source that we need to use to output log records
        private void ConfigureLogging(List<DeploymentStep> steps)
        {
            // A default source is only created when no name was supplied; a supplied source is
            // assumed to exist.
            if (CreateDefaultEventSource)
            {
                // If the user did not specify an event source then create one with the
                // name specified in the resource string
                steps.Add(
                    new CreateEventSourceStep(
                        "Obrotro Delivery Services", // event log name
                        Properties.Resources.DefaultEventSourceName));  // application event source name

            }

            // Set the event source configuration
            steps.Add(
                new SetEventSourceStep(
                    this.ServiceAccount,    // This is the account that we need to allow write access to the config file
                    this.DeployDirectory,   // This is the deploy directory that contains the configuration file
                    Constants.ConfigurationFile,    // This is the filename inside the deployment directory
                    CreateDefaultEventSource ? Properties.Resources.DefaultEventSourceName : this.EventSourceName,  // Use the name of the event source specified or the one we created
                    "obrotro.deliveryservices/windowsEventLogger"));    // This is the name of the configuration section that we should find the logger name in.
        }

        // This step ensures the supplied service account has been given all the rights it needs to run the service
        private void SetRequiredPermissionSteps(List<DeploymentStep> steps)
        {
            // The NT SERVICE account is added to the local administrators group, whose name is
            // looked up so it matches the system's name for that group.
            steps.Add(new AddBuiltinUsertoLocalGroupStep(Deployer.WindowsServiceAccountName, GetAdministratorsGroup()));

            // The rule is only added when the firewall service is enabled at deploy time, but
            // retract always tries to remove it.
            if (WindowsFirewall.IsFirewallServiceEnabled())
            {
                // Make sure cluster service requests make it through the firewall.
                steps.Add(
                    new AddWindowsFirewallRuleStep(
                        Constants.FirewallRuleName,
                        Resources.FirewallRuleDescription,
                        ServiceInstaller));
            }
        }

        /// <summary>
        /// Gets the name of the Administrators group in this system.
        /// </summary>
        /// <returns>The name of the local Administrators group.</returns>
        /// <exception cref="Exception">No local administrators group found. This will never happen since this is a well known local group.</exception>
        private static string GetAdministratorsGroup()
        {
            // Find the local administrators group name
            NTAccount adminAccountGroup = Framework.Deployment.Utilities.NTAccountExtensions.LocalAdministratorsGroup;

            if (adminAccountGroup != null)
            {
                // "Builtin\abc,"
                string adminGroupFullName = adminAccountGroup.ToString();
                // Strips the domain part, e.g. "BUILTIN\Administrators" gives "Administrators". If
                // there is no backslash IndexOf returns -1 and the whole name is kept.
                adminGroupFullName = adminGroupFullName.Substring(adminGroupFullName.IndexOf(@"\") + 1);

                // "abc"
                return adminGroupFullName;
            }

            // Reached only when the framework returns no administrators group.
            throw new Exception(Obrotro.DeliveryServices.ClusterService.FeatureInstance.Properties.Resources.AdminGroupNotFoundError);
        }
    }
}
