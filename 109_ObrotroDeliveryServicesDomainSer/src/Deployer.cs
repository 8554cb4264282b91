/*
 * Builds the ordered list of steps that install, configure and optionally start a Windows service
 * for a domain-service feature instance, and the list that removes it again. The five-argument
 * constructor captures everything deployment needs: service name, display name, event source,
 * start flag, account and host executable path. The one-argument constructor, used for retraction,
 * fills in only the service name, deploy directory and feature class. Callers assign the list from
 * CreateDeploymentSteps or CreateRetractSteps to Steps and then call Execute. ConfigureLogging
 * appends event-log steps after the install steps and before the optional start steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;

namespace Obrotro.DeliveryServices.DomainService.FeatureInstance
{
    /// <summary>
    /// Steps and Execute are not declared here, so they come from FeatureDeployment;
    /// DomainServiceFeatureInstance sets one and calls the other.
    /// </summary>
    public class Deployer : FeatureDeployment
    {
        /// <summary>
        /// Name of the NT service that must be running for Claims-Based Authentication
        /// to be supported on a server.
        /// </summary>
        private const string WindowsProcessActivationServiceName = "WAS";

        /// <summary>
        /// Name of the NT service that must be running for Configuration Logger service
        /// to respond to admin apis for Trusts.
        /// </summary>
        private const string WWWPublishingServiceName = "W3SVC";


        /// <summary>
        /// Retraction constructor: it sets only ServiceName, DeployDirectory, Instance and
        /// FeatureClass, which are all CreateRetractSteps reads. ServiceDisplayName,
        /// EventSourceName, ServiceAccount and ServiceInstaller stay unset, so
        /// CreateDeploymentSteps needs the other constructor.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "Does not support being localized.")]
        public Deployer(DomainServiceFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            string serviceName;
            // TryGetValue leaves serviceName null when the key is absent, so a missing entry and
            // an empty one both fall back to the default name, the same value as
            // Constants.DefaultDomainServiceName.
            instance.Data.TryGetValue(Constants.ServiceNameKey, out serviceName);
            ServiceName = string.IsNullOrEmpty(serviceName) ? "ObrotroDefaultDomainService" : serviceName;

            // Without a Path the instance cannot be located on disk, so construction fails here
            // rather than building steps against an empty directory.
            DeployDirectory = instance.Path;
            if (string.IsNullOrEmpty(DeployDirectory))
            {
                throw new ArgumentOutOfRangeException("instance");
            }

            this.Instance = instance;
            // The resolved feature class supplies DirectoryPath and TemplateFiles: where template
            // files are copied from, and which files retraction deletes.
            this.FeatureClass = this.Instance.FrameworkController.GetClass(this.Instance.ClassType);

            Trace.WriteLine("Obrotro.DeliveryServices.DomainService.FeatureInstance.Deloyer.Deploy:");
            Trace.WriteLine(string.Format("\tFeatureClass: {0}", this.FeatureClass == null ? "null" : this.FeatureClass.Type.ToString()));
            Trace.WriteLine(string.Format("\tService Name: {0}", this.ServiceName));
            Trace.WriteLine(string.Format("\tDeployDirectory: {0}", this.DeployDirectory));
        }

        /// <summary>
        /// Deployment constructor: an empty serviceName or serviceDisplayName falls back to the
        /// default service name or the resource display name, and an empty eventSourceName turns on
        /// creation of the default event source.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "Does not support being localized.")]
        public Deployer(DomainServiceFeatureInstance instance, string serviceName, string serviceDisplayName, string eventSourceName, bool startService)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            ServiceName = string.IsNullOrEmpty(serviceName) ? "ObrotroDefaultDomainService" : serviceName;
            this.ServiceDisplayName = string.IsNullOrEmpty(serviceDisplayName) ? Resources.ServiceDisplayName : serviceDisplayName;

            DeployDirectory = instance.Path;
            if (string.IsNullOrEmpty(DeployDirectory))
            {
                throw new ArgumentOutOfRangeException("instance");
            }

            this.EventSourceName = eventSourceName;
            // True exactly when no event source was supplied; ConfigureLogging then creates the
            // default source and writes its name to the config instead of EventSourceName.
            this.CreateDefaultEventSource = string.IsNullOrEmpty(eventSourceName);
            this.StartService = startService;
            // The service is installed to run under NetworkService, and SetEventSourceStep also
            // receives this account.
            this.ServiceAccount = Framework.Deployment.Utilities.NTAccountExtensions.NetworkService;

            this.Instance = instance;
            this.FeatureClass = this.Instance.FrameworkController.GetClass(this.Instance.ClassType);
            // Joins the class directory with the template set's name; for example, DirectoryPath
            // C:\Feature and a template set named Templates give C:\Feature\Templates.
            this.TemplateFolder = new DirectoryInfo(Path.Combine(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles.Name));
            // Full path of the host executable inside the deploy directory, given to
            // InstallServiceStep as the service binary; in the step list the copy of template
            // files comes before the install.
            this.ServiceInstaller = Path.Combine(DeployDirectory, Constants.ServiceExe);

            Trace.WriteLine("Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance.Deloyer.Deploy:");
            Trace.WriteLine(string.Format("\tFeatureClass: {0}", this.FeatureClass == null ? "null" : this.FeatureClass.Type.ToString()));
            Trace.WriteLine(string.Format("\tService Name: {0}", this.ServiceName));
            Trace.WriteLine(string.Format("\tService Display Name: {0}", this.ServiceDisplayName));
            Trace.WriteLine(string.Format("\tDeployDirectory: {0}", this.DeployDirectory));
            Trace.WriteLine(string.Format("\tEventSourceName: {0} ", this.EventSourceName));
            Trace.WriteLine(string.Format("\tCreateDefaultEventSource: {0}", this.CreateDefaultEventSource));
            Trace.WriteLine(string.Format("\tStartService: {0}", this.StartService));
            Trace.WriteLine(string.Format("\tTemplateFolder: {0}", this.TemplateFolder.FullName));
        }

        private DomainServiceFeatureInstance Instance { get; set; }
        private Framework.Feature.FeatureClass FeatureClass { get; set; }
        private string DeployDirectory { get; set; }
        private string ServiceName { get; set; }
        private string ServiceDisplayName { get; set; }
        private string EventSourceName { get; set; }
        private bool CreateDefaultEventSource { get; set; }
        private bool StartService { get; set; }
        private DirectoryInfo TemplateFolder { get; set; }
        private string ServiceInstaller { get; set; }
        private NTAccount ServiceAccount { get; set; }

        [System.ComponentModel.Localizable(false)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "Does not support being localized.")]
        public List<DeploymentStep> CreateDeploymentSteps()
        {
            Trace.WriteLine("[Domain Services] Creating Deployment Steps");

            // Account name of the form NT Service\<ServiceName>, for example NT
            // Service\ObrotroDefaultDomainService for the default name. This account gets
            // FullControl on the deploy directory, while the service itself is installed to run as
            // ServiceAccount.
            var serviceAccount = new NTAccount(string.Format(@"NT Service\{0}", this.ServiceName));

            List<DeploymentStep> steps;
            // Order matters: both groups are created, any existing service with this name is dealt
            // with, then the directory is created and files copied, and only then is the service
            // installed from the copied executable. Folder permission is granted last.
            List<DeploymentStep> preLoggingSteps = new List<DeploymentStep>
            {
                // increment action count: 1
                new CreateLocalGroupStep(Constants.AuthenticatorAccessGroupName, Resources.AuthenticatorAccessGroupDescription),
                // increment action count: 2
                new CreateLocalGroupStep(Constants.DirectoryClaimFactoryAccessGroupName, Resources.DirectoryClaimFactoryAccessGroupDescription),
                // increment action count: 3
                new EnsureServiceNotInstalledStep(this.ServiceName, true),
                // increment action count: 4
                new CreateDirectoryStep(this.DeployDirectory),
                // increment action count: 5
                new CopyTemplateFilesStep(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles, this.DeployDirectory),
                // increment action count: 6
                new InstallServiceStep(this.ServiceInstaller, this.ServiceName, this.ServiceDisplayName, Resources.ServiceDescription, this.ServiceAccount.ToString(), null),
                // increment action count: 7
                new GrantFolderPermissionStep(serviceAccount, this.DeployDirectory, FileSystemRights.FullControl),
            };
            // steps is the same list object as preLoggingSteps, so ConfigureLogging and the start
            // steps below append to it in place.
            steps = preLoggingSteps;

            // Setup Logging
            this.ConfigureLogging(steps);

            // When StartService is false, the service is installed and logging is configured, but
            // its start mode is not changed and it is not started.
            if (this.StartService)
            {
                // increment action count: 8
                steps.Add(new SetServiceStartModeStep(ServiceName, SetServiceStartModeStep.ServiceStartMode.Automatic));
                // increment action count: 9
                steps.Add(new StartServiceStep(this.ServiceName, Constants.StartTimeoutPeriod));
            }

            return steps;
        }

        /// <summary>
        /// Builds the removal steps from fields that both constructors set. The service is removed
        /// before its subdirectories and template files, then the firewall rule and both local
        /// groups. Finally W3SVC and then WAS are stopped, and they are started again in reverse
        /// order, WAS before W3SVC.
        /// </summary>
        public List<DeploymentStep> CreateRetractSteps()
        {
            Trace.WriteLine("[Domain Services] Creating Retract Steps");
            // The one timeout value passed to all four stop and start steps below.
            TimeSpan impatientTimeout = TimeSpan.FromMinutes(-1);

            return new List<DeploymentStep>
            {
                // increment action count: 1
                new RemoveServiceStep(this.ServiceName),
                // increment action count: 2
                new RemoveSubDirectoriesStep(this.DeployDirectory),
                // increment action count: 3
                new RemoveTemplateFilesStep(this.FeatureClass.TemplateFiles, this.DeployDirectory),
                // increment action count: 4
                new RemoveWindowsFirewallRuleStep(Constants.FirewallRuleName),

                // increment action count: 5
                new RemoveLocalGroupStep(Constants.DirectoryClaimFactoryAccessGroupName),
                // increment action count: 6
                new RemoveLocalGroupStep(Constants.AuthenticatorAccessGroupName),
                // increment action count: 7
                new StopServiceStep(WWWPublishingServiceName, impatientTimeout),
                // increment action count: 8
                new StopServiceStep(WindowsProcessActivationServiceName, impatientTimeout),
                // increment action count: 9
                new StartServiceStep(WindowsProcessActivationServiceName, impatientTimeout),
                // increment action count: 10
                new StartServiceStep(WWWPublishingServiceName, impatientTimeout),
                
            };
        }

        /// <summary>
        /// Appends to the caller's list in place. With CreateDefaultEventSource set, it first adds
        /// a step that creates the default source and then points the service config at that name.
        /// Otherwise no source is created and EventSourceName goes into the config unchanged. The
        /// config is the .config file in DeployDirectory, under the
        /// obrotro.deliveryservices/windowsEventLogger path.
        /// </summary>
        private void ConfigureLogging(List<DeploymentStep> steps)
        {
            if (this.CreateDefaultEventSource)
            {
                steps.Add(new CreateEventSourceStep("Obrotro Delivery Services", Resources.DefaultEventSourceName));
            }

            steps.Add(
                new SetEventSourceStep(
                    this.ServiceAccount,
                    this.DeployDirectory,
                    Constants.ConfigurationFile,
                    this.CreateDefaultEventSource ? Resources.DefaultEventSourceName : this.EventSourceName,
                    "obrotro.deliveryservices/windowsEventLogger"
                ));
        }
    }
}
