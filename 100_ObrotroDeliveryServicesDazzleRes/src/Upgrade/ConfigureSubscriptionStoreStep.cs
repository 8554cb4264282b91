/*
 * Upgrade step that runs the Update-SubscriptionStoreSeviceUpgrade PowerShell command for one site
 * and virtual path. The constructor reads the administration install directory from the registry
 * and builds both module objects from its Cmdlets folder with a command runner factory. It then
 * creates the runner and prepares the command with siteId, virtualPath and siteName options.
 * Execute only runs that prepared command. Rollback and CheckPrerequisites do nothing.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Obrotro.DeliveryServices.DazzleResources.Installer.Upgrade
{
    public class ConfigureSubscriptionStoreStep : DeploymentStep
    {
        private const string UtilsModule = "UtilsModule.psm1";
        private const string StoresModule = "StoresModule.psm1";
        private ICommandRunner CmdRunner { get; set; }
        private PowerShellCommandNoResultBase ConfigureStoreSubscriptionServiceCmd { get; set; }

        public ConfigureSubscriptionStoreStep(long siteId, string virtualPath, string siteName)
        {
            // A missing or non-string registry value becomes null, so the step cannot be
            // constructed on a machine without that value.
            string cmdletsPath = StoreFrontRegistry.GetAdministrationProperty("InstallDir") as string;

            if (cmdletsPath == null)
            {
                throw new Exception("Unable to locate Administration Console installation directory.");
            }

            cmdletsPath = Path.Combine(cmdletsPath, "Cmdlets");

            CommandRunnerFactory factory = new CommandRunnerFactory();
            // The module objects are discarded after construction. Any effect therefore comes from
            // building them with this factory, which happens before Create below.
            new UtilsPowerShellModule(factory, Path.Combine(cmdletsPath, UtilsModule));
            new StoresPowerShellModule(factory, Path.Combine(cmdletsPath, StoresModule));

            CmdRunner = factory.Create(true);

            Dictionary<string, object> options = new Dictionary<string, object>();
            options.Add("siteId", siteId);
            options.Add("virtualPath", virtualPath);
            options.Add("siteName", siteName);
            ConfigureStoreSubscriptionServiceCmd = new PowerShellCommandNoResultBase("Update-SubscriptionStoreSeviceUpgrade", options);
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("DazzleResourcesFeatureInstance::ConfigureStoreSubscriptionServiceCmd: Executing step");

            // Exceptions from the runner are not caught here and pass up to the caller.
            CmdRunner.RunCommand(ConfigureStoreSubscriptionServiceCmd);

            Trace.WriteLine("DazzleResourcesFeatureInstance::ConfigureStoreSubscriptionServiceCmd: Completed default install of required Roaming components");
        }

        public override void RollBack()
        {
        }

        public override void CheckPrerequisites()
        {
        }

        /// <summary>
        /// Each nested module stores a fixed file path and returns it unchanged from GetModulePath.
        /// </summary>
        public class UtilsPowerShellModule : PowerShellModule
        {
            public UtilsPowerShellModule(ICommandRunnerFactory factory, string path) : base(factory)
            {
                base.Name = "UtilsModule";
                base.ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return base.ModuleFile;
            }
        }

        public class StoresPowerShellModule : PowerShellModule
        {
            public StoresPowerShellModule(ICommandRunnerFactory factory, string path) : base(factory)
            {
                base.Name = "StoresModule";
                base.ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return base.ModuleFile;
            }
        }
    }
}
