using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using Microsoft.ManagementConsole;
using Microsoft.Win32;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Xunit;

namespace AdminConsole.Tests
{
    /// <summary>
    /// The README's example: the management console stand-in loads the snap-in under Mono from an
    /// installed console (its own application domain, so the console's statics start afresh). The
    /// snap-in's start-up checks and its framework module run through the command runner, whose
    /// runspace is a pwsh process (the PowerShell hosting stand-in); the root node lists the plug-in
    /// that the console's registry names, and the plug-in's action runs from its actions pane.
    /// </summary>
    public class SnapInTests : IClassFixture<ConsoleHost>
    {
        private readonly ConsoleHost host;

        public SnapInTests(ConsoleHost host)
        {
            this.host = host;
        }

        [Fact]
        public void TheSnapInLoadsItsNodesThroughTheCommandRunnerAndRunsAnAction()
        {
            // The console's modules get signed; the framework module puts the console in Full mode.
            string signer = host.Pwsh(@"
[Obrotro.DeliveryServices.Admin.Framework.PowerShell.FrameworkBL]::new($factory).SetAdminConsoleOperationMode('Full')
[Convert]::ToBase64String($trusted.RawData)");
            string trusted = Path.Combine(host.Root, "trusted.pem");
            File.WriteAllText(trusted, "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(Convert.FromBase64String(signer), Base64FormattingOptions.InsertLineBreaks)
                + "\n-----END CERTIFICATE-----\n");
            // The console's folder as the build leaves it, with the hosting stand-in's modules.
            string modules = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules");
            foreach (string file in Directory.GetFiles(modules, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(host.Console, "Modules", file.Substring(modules.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            string eventLog = Path.Combine(host.Root, "eventlog");
            Directory.CreateDirectory(Path.Combine(eventLog, "Application", "Obrotro Delivery Services Admin"));

            // The signer is a trusted root of the machine for the runspace's pwsh, as installed.
            string[] variables = { "SSL_CERT_FILE", "WINDOWS_REGISTRY_ROOT", "MONO_REGISTRY_PATH", "MONO_EVENTLOG_TYPE", "PWSH" };
            string[] values = { trusted, host.Registry, Path.Combine(host.Root, "mono-registry"), "local:" + eventLog, Pwsh };
            string[] saved = variables.Select(Environment.GetEnvironmentVariable).ToArray();
            AppDomain domain = AppDomain.CreateDomain("console", null, new AppDomainSetup { ApplicationBase = host.Console });
            try
            {
                for (int i = 0; i < variables.Length; i++)
                {
                    Environment.SetEnvironmentVariable(variables[i], values[i]);
                }
                var console = (ManagementConsoleHost)domain.CreateInstanceFromAndUnwrap(
                    Path.Combine(host.Console, Path.GetFileName(typeof(ManagementConsoleHost).Assembly.Location)), typeof(ManagementConsoleHost).FullName);

                // The snap-in shows its plug-ins to an administrator only (under Mono a member of group
                // root); anyone else gets its "must be an administrator" view and no plug-ins.
                bool administrator = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
                Assert.EndsWith(administrator ? ": stores; enabled True; refreshed 1" : ": ; enabled True; refreshed 0", console.Open());
            }
            finally
            {
                AppDomain.Unload(domain);
                for (int i = 0; i < variables.Length; i++)
                {
                    Environment.SetEnvironmentVariable(variables[i], saved[i]);
                }
            }
        }

        private static string Pwsh
        {
            get
            {
                var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (directory != null && !File.Exists(Path.Combine(directory.FullName, ".tools", "pwsh")))
                {
                    directory = directory.Parent;
                }
                return Path.Combine(directory.FullName, ".tools", "pwsh");
            }
        }
    }

    /// <summary>
    /// What the console does with the installed snap-in: it registers the console and a plug-in as
    /// their installers do, loads the snap-in, lists the root node and its plug-ins, and runs the
    /// plug-in's action as a click in its actions pane does.
    /// </summary>
    public class ManagementConsoleHost : MarshalByRefObject
    {
        public string Open()
        {
            using (RegistryKey console = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obrotro\DeliveryServicesManagement"))
            using (RegistryKey plugin = console.CreateSubKey(@"Plugins\stores"))
            {
                console.SetValue("InstallDir", AppDomain.CurrentDomain.BaseDirectory);
                plugin.SetValue("", Path.GetFileName(typeof(TestPluginNode).Assembly.Location));
                plugin.SetValue("Parent", "Root");
            }

            var snapIn = (AdminConsoleSnapIn)NamespaceSnapInBase.Load(Assembly.LoadFrom(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Obrotro.DeliveryServices.Admin.SnapIn.dll")), null);
            try
            {
                var plugins = snapIn.RootNode.Children.Cast<IPluggableScopeNode>().ToList();
                int refreshed = 0;
                foreach (TestPluginNode node in plugins)
                {
                    node.RefreshActions();
                    ((SyncAction)node.ActionsPaneItems.Single()).Trigger();
                    refreshed += node.Refreshed;
                }
                return string.Format("{0}: {1}; enabled {2}; refreshed {3}",
                    snapIn.RootNode.DisplayName, string.Join(", ", plugins.Select(plugin => plugin.PluginName)), snapIn.IsEnabled, refreshed);
            }
            finally
            {
                ((IDisposable)IoC.Resolve<ICommandRunnerFactory>()).Dispose();
            }
        }
    }
}
