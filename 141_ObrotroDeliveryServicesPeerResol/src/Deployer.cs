/*
 * Builds the ordered lists of deployment and retraction steps that install, configure and remove
 * the Peer Resolution Windows service host. The constructor reads the deploy folder from the
 * feature instance and takes the event source name and start flag as arguments. It also resolves
 * the feature class, template folder, service executable path and run-as account.
 * CreateDeploymentSteps and CreateRetractSteps then build their lists from that state, and
 * ConfigureLogging appends the event source steps. PeerResolutionFeatureInstance assigns a
 * returned list to Steps and then calls Execute.
 */
namespace Obrotro.DeliveryServices.PeerResolutionService.FeatureInstance
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Security.Principal;
    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Http;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.PeerResolutionService.FeatureInstance.Properties;

    /// <summary>
    /// Builds list of deployment setps
    /// </summary>
    public class Deployer : FeatureDeployment
    {
        /// <summary>
        /// Passes a null event source and startService true, so CreateDefaultEventSource becomes
        /// true; Retract uses this form, where only the retract steps are built, so neither value
        /// changes what runs.
        /// </summary>
        public Deployer(PeerResolutionFeatureInstance instance) : this(instance, null, true) { }

        /// <summary>
        /// Deployer constructor.
        /// </summary>
        /// <param name="instance">Feature Instance to deploy</param>
        /// <param name="eventSourceName">Name of Windows event source to create</param>
        /// <param name="startService">Set to start wcf host service during deployment</param>
        public Deployer(PeerResolutionFeatureInstance instance, string eventSourceName, bool startService)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // Relies on the instance's Path already being set, as Deploy does before constructing;
            // a null or empty path throws ArgumentOutOfRangeException below.
            this.DeployDirectory = instance.Path;
            if (string.IsNullOrEmpty(this.DeployDirectory))
            {
                throw new ArgumentOutOfRangeException("instance");
            }

            this.EventSourceName = eventSourceName;
            // A null or empty name selects the default source: for null, ConfigureLogging adds a
            // CreateEventSourceStep and writes Resources.DefaultEventSourceName into the config;
            // for "MySource", no source is created and "MySource" is written.
            this.CreateDefaultEventSource = String.IsNullOrEmpty(eventSourceName);
            this.StartService = startService;
            this.Instance = instance;

            this.FeatureClass = this.Instance.FrameworkController.GetClass(this.Instance.ClassType);
            // The template folder is built from the feature class's directory plus the name of its
            // TemplateFiles folder.
            this.TemplateFolder = new DirectoryInfo(Path.Combine(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles.Name));
            // The installer path points at the host executable inside the deploy folder, so it
            // exists only after CopyTemplateFilesStep has run.
            this.ServiceInstaller = Path.Combine(this.DeployDirectory, Constants.ServiceExe);
            // The service runs as NetworkService, and the same account is later given to
            // SetEventSourceStep.
            this.RuntimeAccount = NTAccountExtensions.NetworkService;

            Trace.WriteLine("Obrotro.DeliveryServices.PeerResolutionService.FeatureInstance.Deloyer.Deploy:");
            Trace.WriteLine(string.Format("\tFeatureClass: {0}", FeatureClass == null ? "null" : FeatureClass.Type.ToString()));
            Trace.WriteLine(string.Format("\tDeployDirectory: {0}", DeployDirectory));
            Trace.WriteLine(string.Format("\tEventSourceName: {0} ", EventSourceName));
            Trace.WriteLine(string.Format("\tCreateDefaultEventSource: {0}", CreateDefaultEventSource));
            Trace.WriteLine(string.Format("\tStartService: {0}", StartService));
            Trace.WriteLine(string.Format("\tTemplateFolder:  {0}", TemplateFolder.FullName));
        }

        /// <summary>
        /// The feature instance which uses Deployer class
        /// </summary>
        private PeerResolutionFeatureInstance Instance { get; set; }

        /// <summary>
        /// Feature Class
        /// </summary>
        private FeatureClass FeatureClass { get; set; }

        /// <summary>
        /// Directory where binaries are deployed
        /// </summary>
        private string DeployDirectory { get; set; }

        /// <summary>
        /// Should we create an event source
        /// </summary>
        private string EventSourceName { get; set; }

        /// <summary>
        /// Create default event source Name
        /// </summary>
        private bool CreateDefaultEventSource { get; set; }

        /// <summary>
        /// Should we start the service
        /// </summary>
        private bool StartService { get; set; }

        /// <summary>
        /// Template directory
        /// </summary>
        private DirectoryInfo TemplateFolder { get; set; }

        /// <summary>
        /// Service Installer path
        /// </summary>
        private string ServiceInstaller { get; set; }

        /// <summary>
        /// Run as account
        /// </summary>
        private NTAccount RuntimeAccount { get; set; }

        /// <summary>
        /// List of steps to deploy WCF Service host
        /// </summary>
        /// <returns></returns>
        public List<DeploymentStep> CreateDeploymentSteps()
        {
            // Order matters: any existing service is removed before files are copied, the service
            // is installed only after its executable has been copied into the deploy folder, and
            // the URL reservation is granted to the service's virtual account, NT SERVICE\
            // followed by the service name, after that service is installed.
            List<DeploymentStep> steps = new List<DeploymentStep>
            {
                new CreateLocalGroupStep(Constants.AccessGroupName, Resources.AccessGroupDescription),

                new EnsureServiceNotInstalledStep(Constants.ServiceExe, true),

                new CreateDirectoryStep(this.DeployDirectory),

                new CopyTemplateFilesStep(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles, this.DeployDirectory),

                new InstallServiceStep(
                        this.ServiceInstaller, Constants.WindowsServiceName, Resources.ServiceDisplayName, 
                        Resources.ServiceDescription, this.RuntimeAccount.ToString(), null),
                
                new AddUrlPrefixAccessStep("http://+:80/Obrotro/PeerResolverService/Replication", string.Format(@"NT SERVICE\{0}", Constants.WindowsServiceName)),

                new SetServiceStartModeStep(Constants.WindowsServiceName, SetServiceStartModeStep.ServiceStartMode.DelayedStart)
            };

            // Logging steps are appended after installation and before the optional start, so the
            // host's config file already names its event source when the service starts.
            this.ConfigureLogging(steps);

            if (this.StartService)
            {
                // The start step is always last and waits up to StartTimeoutPeriod, which is 300
                // seconds.
                steps.Add(new StartServiceStep(Constants.WindowsServiceName, Constants.StartTimeoutPeriod));
            }

            return steps;
        }

        /// <summary>
        /// List of steps to undeploy wcf service
        /// </summary>
        /// <returns></returns>
        public List<DeploymentStep> CreateRetractSteps()
        {
            // Undoes deployment roughly in reverse order: the URL reservation is removed first,
            // then the service, the copied template files and finally the local access group.
            return new List<DeploymentStep>
            {
                new RemoveUrlPrefixAccessStep("http://+:80/Obrotro/PeerResolverService/Replication", string.Format(@"NT SERVICE\{0}", Constants.WindowsServiceName)),

                new RemoveServiceStep(Constants.WindowsServiceName), 

                new RemoveTemplateFilesStep(this.FeatureClass.TemplateFiles, this.DeployDirectory),

                new RemoveLocalGroupStep(Constants.AccessGroupName)
            };
        }

        /// <summary>
        /// Configure event destination for host logging.
        /// </summary>
        private void ConfigureLogging(List<DeploymentStep> steps)
        {
            if (this.CreateDefaultEventSource)
            {
                // The default source is registered under the "Obrotro Delivery Services" log; when
                // a caller names its own source, no creation step is added, so that source is not
                // created here.
                steps.Add(new CreateEventSourceStep("Obrotro Delivery Services", Resources.DefaultEventSourceName));
            }

            // Writes the chosen source name into the host configuration file at the section path
            // given as the last argument, using the runtime account and the deploy folder.
            steps.Add(
                new SetEventSourceStep(
                    this.RuntimeAccount, 
                    this.DeployDirectory, 
                    Constants.ConfigurationFileName,
                    this.CreateDefaultEventSource ? Resources.DefaultEventSourceName : this.EventSourceName, 
                    "obrotro.deliveryservices/windowsEventLogger"));
        }
    }
}
