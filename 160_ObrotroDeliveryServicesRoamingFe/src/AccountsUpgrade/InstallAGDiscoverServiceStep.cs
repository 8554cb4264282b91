/*
 * Deployment step that installs the AG discover service under the IIS site selected for the
 * deployment, by running the Install-DSAGDiscoverFeature PowerShell cmdlet. The constructor does
 * all the gathering: install folder, site id, host base URL, command runner and cmdlet parameters.
 * So those values are fixed when the step is created, not when it runs. Execute reloads the
 * framework controller around the single cmdlet run, and rollback and prerequisite checks do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Trace = System.Diagnostics.Trace;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade
{
    public class InstallAGDiscoverServiceStep : DeploymentStep
    {
        /// <summary>
        /// Virtual path under the site where the cmdlet is told to install the service.
        /// </summary>
        private const string AGDiscoverVirtualPath = "/AGServices";

        private ICommandRunner CmdRunner { get; set; }
        private PowerShellCommandNoResultBase InstallDsAgDiscoverCmd { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public InstallAGDiscoverServiceStep()
        {
            Trace.WriteLine("RoamingFeatureInstance::InstallAGDiscoverServiceStep: Creating new step");
            // something went very very wrong
            var installDir = StoreFrontRegistry.GetAdministrationProperty("InstallDir") as string;
            // A missing value, or one that is not a string, makes construction throw, so the step
            // is never built.
            if (installDir == null)
            {
                throw new Exception("Unable to locate Administration Console installation directory.");
            }

            // We are installing under the default web site because we are creating a discover endpoint
            // that is available before service instances are installed
            IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
            var selectedWebsiteId = frameworkController.GetFrameworkProperty("SelectedIISWebSiteId");
            var hostBaseUrl = frameworkController.GetFrameworkProperty("HostBaseUrl");
            // UseHttps is true only when the host base URL's scheme is https and false for http; a
            // relative or malformed URL makes the Uri constructor throw.
            var useHttps = new Uri(hostBaseUrl).Scheme == Uri.UriSchemeHttps;

            var cmdletFolder = Path.Combine(installDir, "Cmdlets");
            var commandRunnerFactory = new CommandRunnerFactory();

            // Both module objects are built from the same factory before CmdRunner is created from
            // it; the objects themselves are not kept.
            new UtilsPowerShellModule(commandRunnerFactory, Path.Combine(cmdletFolder, "UtilsModule.psm1"));
            new RoamingPowerShellModule(commandRunnerFactory, Path.Combine(cmdletFolder, "RoamingRecordsModule.psm1"));

            CmdRunner = commandRunnerFactory.Create(true);

            var installDsAgDiscoverParams = new Dictionary<string, dynamic>
                {
                    { "SiteId", selectedWebsiteId },
                    { "VirtualPath", AGDiscoverVirtualPath },
                    { "HostBaseUrl", hostBaseUrl },
                    { "UseHttps", useHttps }
                };

            this.InstallDsAgDiscoverCmd = new PowerShellCommandNoResultBase("Install-DSAGDiscoverFeature", installDsAgDiscoverParams);
        }

        public override void Execute(IDictionary<string, dynamic> propertyBag)
        {
            Trace.WriteLine("RoamingFeatureInstance::InstallAGDiscoverServiceStep: Executing step");

            IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
            frameworkController.Load();
            // Loading the controller both before and after the cmdlet means its state is read
            // fresh from what the cmdlet left behind.
            this.CmdRunner.RunCommand(this.InstallDsAgDiscoverCmd);
            frameworkController.Load();

            // reload the stale framework controller into the registry
            DSRegistry.GetRegistry().FrameworkController.Load();
            Trace.WriteLine("RoamingFeatureInstance::InstallAGDiscoverServiceStep: Completed default install of InstallAGDiscoverServiceStep component");
        }

        /// <summary>
        /// Empty: nothing is undone if the deployment rolls back after this step.
        /// </summary>
        public override void RollBack()
        {
        }

        public override void CheckPrerequisites()
        {
        }

        #region Modules
        public class UtilsPowerShellModule : PowerShellModule
        {
            /// <summary>
            /// The module file path is taken as given, and GetModulePath returns it unchanged.
            /// </summary>
            public UtilsPowerShellModule(ICommandRunnerFactory factory, string path) : base(factory)
            {
                Name = "UtilsModule";
                ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return ModuleFile;
            }
        }

        public class RoamingPowerShellModule : PowerShellModule
        {
            public RoamingPowerShellModule(ICommandRunnerFactory factory, string path) : base(factory)
            {
                Name = "RoamingRecordsModule";
                ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return ModuleFile;
            }
        }
        #endregion Modules
    }
}
