/*
 * Tests of plug-in discovery over a file-backed registry that MONO_REGISTRY_PATH points at a fresh
 * temporary folder. The constructor fills a new container with the discovery services and writes
 * four plug-in keys. The tests then resolve IPluginDiscovery, discover Root's plug-ins, and either
 * expand one in Full mode or trigger a node's action. xUnit builds a new instance for each test,
 * so each test gets its own folder and container, and Dispose deletes the folder. TestPluginNode
 * is the node type that each key's assembly supplies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;
using Microsoft.Win32;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.SnapIn.Navigation;
using Obrotro.DeliveryServices.Admin.SnapIn.Plugin;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using Obrotro.DeliveryServices.Admin.Utils.Types;
using Xunit;

namespace AdminConsole.Tests
{
    /// <summary>
    /// The snap-in finds its plug-ins from the console's registry key (Mono keeps the registry in
    /// files, here under a temporary folder), builds their scope nodes and action panes, and runs
    /// their actions through the management console stand-in.
    /// </summary>
    public class PluginDiscoveryTests : IDisposable
    {
        /// <summary>
        /// Each subkey under this key is one plug-in. Its default value is the assembly file name,
        /// and it also holds Parent, OrderingHint and an optional IsEnabled.
        /// </summary>
        private const string PluginsKey = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins";
        /// <summary>
        /// A new GUID per instance gives each test a registry folder of its own.
        /// </summary>
        private readonly string registry = Path.Combine(Path.GetTempPath(), "console-registry-" + Guid.NewGuid().ToString("N"));

        public PluginDiscoveryTests()
        {
            // This is set before the constructor touches the registry, so the keys written below
            // go into this test's folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            // The same services that the snap-in puts in its container for discovery and plug-ins.
            IoC.SetContainer(new UnityContainer());
            IoC.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IRegistryHelper, RegistryHelper>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IAssemblyHelper, AssemblyHelper>(new ContainerControlledLifetimeManager());
            // With no lifetime manager, Unity builds a new provider on each resolve; the other
            // services are one instance per container.
            IoC.RegisterType<IMessageBoxProvider, MessageBoxProvider>();
            IoC.RegisterType<IPluginDiscovery, PluginDiscovery>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<INavigator, Navigator>(new ContainerControlledLifetimeManager());

            using (RegistryKey console = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obrotro\DeliveryServicesManagement"))
            {
                // InstallDir is the test run's folder, which holds the assembly that every plug-in
                // key names by file name.
                console.SetValue("InstallDir", AppDomain.CurrentDomain.BaseDirectory);
            }
            // Mono's registry gives subkey names in lower case, so the plug-ins are named so.
            AddPlugin("stores", "Root", 2, null);
            AddPlugin("authentication", "Root", 1, null);
            // IsEnabled "False" keeps this plug-in out of discovery, even with the lowest hint, 0.
            // The other keys have no IsEnabled value and are found.
            AddPlugin("disabled", "Root", 0, "False");
            // The parent is stores, so farms is found only when the stores node looks up its own
            // children, not among Root's.
            AddPlugin("farms", "stores", 0, null);
        }

        [Fact]
        public void EnabledPluginsOfTheParentAreFoundInTheirOrderAndFullModeAddsTheirChildren()
        {
            // Discovery for "Root" returns only the keys whose Parent is Root.
            IList<IPluggableScopeNodeFramework> plugins = IoC.Resolve<IPluginDiscovery>().DiscoverPlugins(OperationMode.Winterpark, "Root");
            var stores = plugins.Single(plugin => plugin.PluginName == "stores");
            // Only stores is initialized, in Full mode, and that is what fills its Plugins and its
            // scope node's children.
            stores.InitializeScopeNode(OperationMode.Full);

            // The order follows the ascending hint: authentication (1) comes before stores (2),
            // and disabled (0) is absent.
            Assert.Equal(new[] { "authentication", "stores" }, plugins.Select(plugin => plugin.PluginName));
            Assert.Equal(new[] { "farms" }, stores.Plugins.Select(plugin => plugin.PluginName));
            // The child plug-in's scope node is the very object added under stores, which Same
            // checks by reference.
            Assert.Same(stores.Plugins.Single().ScopeNode, stores.ScopeNode.Children.Single());
        }

        [Fact]
        public void APluginsActionRunsFromItsActionsPane()
        {
            // First() is authentication, hint 1. The cast holds because every key names the test
            // assembly, whose node type is TestPluginNode.
            var node = (TestPluginNode)IoC.Resolve<IPluginDiscovery>().DiscoverPlugins(OperationMode.Full, "Root").First();

            node.RefreshActions();
            ((SyncAction)node.ActionsPaneItems.Single()).Trigger();

            // The count is 1, so the single trigger ran the action's handler exactly once.
            Assert.Equal(1, node.Refreshed);
        }

        public void Dispose()
        {
            // Directory.Delete throws on a missing folder, so existence is checked first.
            if (Directory.Exists(registry))
            {
                Directory.Delete(registry, true);
            }
        }

        /// <summary>
        /// A null isEnabled leaves the IsEnabled value out, which the enabled plug-ins here rely
        /// on.
        /// </summary>
        private static void AddPlugin(string name, string parent, int order, string isEnabled)
        {
            using (RegistryKey plugin = Registry.LocalMachine.CreateSubKey(PluginsKey + "\\" + name))
            {
                // The empty name sets the key's default value to the test assembly's file name.
                plugin.SetValue("", Path.GetFileName(typeof(TestPluginNode).Assembly.Location));
                plugin.SetValue("Parent", parent);
                // DWord stores the hint as an integer rather than a string.
                plugin.SetValue("OrderingHint", order, RegistryValueKind.DWord);
                if (isEnabled != null)
                {
                    plugin.SetValue("IsEnabled", isEnabled);
                }
            }
        }
    }

    /// <summary>
    /// A plug-in's scope node with one action, which refreshes it.
    /// </summary>
    [PluggableScopeNode]
    public class TestPluginNode : PluggableScopeNodeBase
    {
        public int Refreshed { get; private set; }

        /// <summary>
        /// There is one action, so ActionsPaneItems.Single() in the tests finds it.
        /// </summary>
        public override IList<ActionsPaneItemWrapper> GetActions()
        {
            // The handler adds one to Refreshed on each trigger.
            return new[] { ScopeNodeActionHelper.CreateAction("refresh", "Refresh", "Reloads the node", (sender, e) => Refreshed++) };
        }
    }
}
