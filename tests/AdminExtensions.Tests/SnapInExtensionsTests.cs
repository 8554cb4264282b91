using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using AdminConsole.Tests;
using Microsoft.ManagementConsole;
using Microsoft.Win32;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Xunit;

namespace AdminExtensions.Tests
{
    /// <summary>
    /// The feature plug-ins in the snap-in: registered as their installers do, they come up as the
    /// root's nodes when the management console stand-in loads the snap-in under Mono from an
    /// installed console, each initialized through its business logic and the console's modules
    /// (command runner, pwsh).
    /// </summary>
    public class SnapInExtensionsTests : IClassFixture<ConsoleHost>
    {
        private readonly ConsoleHost host;

        public SnapInExtensionsTests(ConsoleHost host)
        {
            this.host = host;
        }

        [Fact]
        public void TheFeaturePluginsComeUpAsTheRootsNodes()
        {
            // The roaming service that the beacons and gateways nodes show.
            Services.Install(host, new[] { Services.Roaming, "/Roaming" });
            string output = Console.Open(host, console => console.LoadSnapIn());

            bool administrator = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            // Plug-in names are the registry subkeys' names, which Mono's registry keeps in lower case.
            Assert.Equal(administrator ? "authentication, stores, receiverforweb, cluster, gateways, beacons" : "", output);
        }
    }

    /// <summary>
    /// What the console does with the installed snap-in and plug-ins, in an application domain of
    /// their own based at the installed console's folder.
    /// </summary>
    public partial class Console : MarshalByRefObject
    {
        /// <summary>
        /// The plug-ins as their installers register them: subkey, assembly, parent, and the
        /// extensions of each.
        /// </summary>
        private static readonly string[][] Plugins =
        {
            new[] { "Authentication", "Obrotro.DeliveryServices.Admin.Authentication.dll",
                "Extensions\\Certificate=Obrotro.DeliveryServices.Admin.Authentication.Extensions.Certificate.dll",
                "Extensions\\GallaVik=Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.dll",
                "Extensions\\MireTor=Obrotro.DeliveryServices.Admin.Authentication.Extensions.MireTorExtension.dll",
                "Extensions\\ExplicitCommon=Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.dll",
                "Extensions\\IntegratedWindows=Obrotro.DeliveryServices.Admin.Authentication.Extensions.IntegratedWindowsAuthenticationExtension.dll",
                "ViewExtensions\\Certificate=Obrotro.DeliveryServices.Admin.Authentication.Extensions.Certificate.dll",
                "ViewExtensions\\GallaVik=Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.dll",
                "ViewExtensions\\Explicit=Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitAuthenticationExtension.dll" },
            new[] { "Stores", "Obrotro.DeliveryServices.Admin.Stores.dll",
                "Extensions\\LegacySupport=Obrotro.DeliveryServices.Admin.LegacySupportExtension.dll",
                "Extensions\\Roaming=Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.dll",
                "ViewExtensions\\LegacySupport=Obrotro.DeliveryServices.Admin.LegacySupportViewExtension.dll",
                "ViewExtensions\\Roaming=Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.dll" },
            new[] { "ReceiverForWeb", "Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.dll" },
            new[] { "Cluster", "Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.dll" },
            new[] { "Gateways", "Obrotro.DeliveryServices.Admin.Roaming.GatewaysScopeNode.dll" },
            new[] { "Beacons", "Obrotro.DeliveryServices.Admin.Roaming.BeaconsScopeNode.dll" }
        };

        public static string Open(ConsoleHost host, Func<Console, string> job)
        {
            // The console's modules get signed; the framework module puts the console in Full mode, and
            // the console has its host base URL (first-time configuration set it).
            return host.OpenConsole(@"
[Obrotro.DeliveryServices.Admin.Framework.PowerShell.FrameworkBL]::new($factory).SetAdminConsoleOperationMode('Full')
$null = [Obrotro.DeliveryServices.Admin.Utils.PowerShell.UtilsPowerShellModule]::new($factory)
[Obrotro.DeliveryServices.Admin.Utils.PowerShell.UtilitiesBL]::new($factory).SetBaseHostUri('https://server.example.test/', 1)", job);
        }

        /// <summary>
        /// Registers the plug-ins, loads the snap-in and lists the plug-ins of its root node.
        /// </summary>
        public string LoadSnapIn()
        {
            Register();
            var snapIn = (AdminConsoleSnapIn)NamespaceSnapInBase.Load(Assembly.LoadFrom(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Obrotro.DeliveryServices.Admin.SnapIn.dll")), null);
            try
            {
                return string.Join(", ", snapIn.RootNode.Children.Cast<IPluggableScopeNode>().Select(plugin => plugin.PluginName));
            }
            finally
            {
                ((IDisposable)IoC.Resolve<ICommandRunnerFactory>()).Dispose();
            }
        }

        private static void Register()
        {
            using (RegistryKey console = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obrotro\DeliveryServicesManagement"))
            {
                console.SetValue("InstallDir", AppDomain.CurrentDomain.BaseDirectory);
                int order = 0;
                foreach (string[] plugin in Plugins)
                {
                    using (RegistryKey key = console.CreateSubKey(@"Plugins\" + plugin[0]))
                    {
                        key.SetValue("", plugin[1]);
                        key.SetValue("Parent", "Root");
                        key.SetValue("OrderingHint", ++order);
                        foreach (string extension in plugin.Skip(2))
                        {
                            string[] nameAndFile = extension.Split('=');
                            using (RegistryKey extensionKey = key.CreateSubKey(nameAndFile[0]))
                            {
                                extensionKey.SetValue("", nameAndFile[1]);
                            }
                        }
                    }
                }
            }
        }
    }
}
