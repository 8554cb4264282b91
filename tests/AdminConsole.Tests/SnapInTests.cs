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
            string opened = host.OpenConsole<ManagementConsoleHost>(@"
[Obrotro.DeliveryServices.Admin.Framework.PowerShell.FrameworkBL]::new($factory).SetAdminConsoleOperationMode('Full')", console => console.Open());

            // The snap-in shows its plug-ins to an administrator only (under Mono a member of group
            // root); anyone else gets its "must be an administrator" view and no plug-ins.
            bool administrator = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            Assert.EndsWith(administrator ? ": stores; enabled True; refreshed 1" : ": ; enabled True; refreshed 0", opened);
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
