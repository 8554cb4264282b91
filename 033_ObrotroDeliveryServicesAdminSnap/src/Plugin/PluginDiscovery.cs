/*
 * Finds plugin scope nodes and their extensions from registrations under the Plugins key in the
 * local-machine registry, then loads matching types from assemblies in the product's install
 * directory. Each public method resolves the registry and assembly helpers from the IoC container
 * and reads InstallDir. It then filters subkeys by the IsEnabled flag and the console's
 * OperationMode, and asks the assembly helper for attributed types that pass one of the Is*
 * predicates. Top-level plugins are named after their subkey and sorted by OrderingHint. Wizard
 * extensions are grouped per subkey, ordered by DependentUpon links, then flattened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation.Utils;
using Obrotro.DeliveryServices.Admin.SnapIn.Exceptions;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using Obrotro.DeliveryServices.Admin.Utils.Types;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Plugin
{
    public class PluginDiscovery : IPluginDiscovery
    {
        /// <summary>
        /// A missing InstallDir throws before any plugin is read. Any failure while loading one
        /// plugin assembly is rethrown as PluginLoadException naming that path, so one bad plugin
        /// aborts the whole discovery and no partial list is returned.
        /// </summary>
        public IList<IPluggableScopeNodeFramework> DiscoverPlugins(OperationMode adminConsoleMode, string parentName)
        {
            Logger.TraceInfo("PluginDiscovery.DiscoverPlugins: {0}; {1}", adminConsoleMode, parentName);

            var nodes = new List<IPluggableScopeNodeFramework>();

            var registryHelper = IoC.Resolve<IRegistryHelper>();
            var assemblyHelper = IoC.Resolve<IAssemblyHelper>();

            var installDir = GetInstallDir(registryHelper);

            var pluginSubkeys = GetPluginsToLoad(registryHelper, adminConsoleMode, parentName);

            var scopeNodes = new List<OrderedScopeNode>();

            foreach (var subkeyName in pluginSubkeys)
            {
                // The empty value name reads the subkey's default value, which holds the assembly
                // file name relative to the install directory.
                var mmcAssemblyFile = registryHelper.GetStringFromLocalMachine(
                    string.Format("SOFTWARE\\Obrotro\\DeliveryServicesManagement\\Plugins\\{0}", subkeyName), "");

                // OrderingHint is optional; a missing value becomes int.MaxValue below, so
                // unhinted plugins sort after all hinted ones.
                int? pluginOrderHint = registryHelper.GetIntFromLocalMachine(
                    string.Format("SOFTWARE\\Obrotro\\DeliveryServicesManagement\\Plugins\\{0}", subkeyName),
                    "OrderingHint");

                // Path.Combine returns mmcAssemblyFile unchanged when it is already a rooted path,
                // so a registration may also point outside the install directory.
                var absoluteAssemblyPath = Path.Combine(installDir, mmcAssemblyFile);

                Logger.TraceInfo("PluginDiscovery.DiscoverPlugins: Found {0} ({1})", absoluteAssemblyPath, mmcAssemblyFile);

                try
                {
                    // Every scope node type found in one assembly shares that plugin's order hint.
                    // ToList creates the wrappers once, so the loop below updates the same
                    // instances that are added to scopeNodes.
                    var newScopeNodes = assemblyHelper.GetAttributedObjectsFromAssembly
                        <PluggableScopeNodeAttribute, IPluggableScopeNode>
                        (absoluteAssemblyPath, IsPluggableScopeNode).Select(node => new OrderedScopeNode
                                                                                        {
                                                                                            Node = node,
                                                                                            Order = pluginOrderHint.HasValue ? pluginOrderHint.Value : int.MaxValue
                                                                                        }).ToList();
                    foreach (OrderedScopeNode node in newScopeNodes)
                    {
                        // The registry subkey name becomes the node's PluginName, which
                        // Navigator.Register uses as its lookup key and the extension discovery
                        // methods use to build their registry paths.
                        node.Node.PluginName = subkeyName;
                    }

                    scopeNodes.AddRange(newScopeNodes);
                }
                catch (Exception e)
                {
                    throw new PluginLoadException(String.Format(Resources.DeliveryServicesNode_SetUp_Error_loading_plugin, absoluteAssemblyPath), e);
                }
            }

            // OrderBy is a stable sort, so plugins with equal hints keep registry enumeration
            // order. For example, hints 10, none and 5 give the order 5, 10, none (int.MaxValue).
            nodes.AddRange(scopeNodes.OrderBy(node => node.Order).Select(node => node.Node));

            return nodes;
        }

        /// <summary>
        /// Pairs a discovered node with its sort key, so the hint can be applied after all
        /// assemblies are read.
        /// </summary>
        private class OrderedScopeNode
        {
            internal IPluggableScopeNodeFramework Node { get; set; }
            internal int Order { get; set; }
        }

        /// <summary>
        /// Reads the Extensions subkey under the plugin's own registration, so PluginName must
        /// match the plugin's registry subkey. Filtering uses the plugin's AdminConsoleMode.
        /// Exceptions from the assembly helper propagate unwrapped, unlike in DiscoverPlugins.
        /// </summary>
        public IList<IPluggableScopeNodeExtension> DiscoverPluginExtensions(IPluggableScopeNode plugin)
        {
            Logger.TraceInfo("PluginDiscovery.DiscoverPluginExtensions: {0}", plugin.ScopeNode.DisplayName);

            var nodes = new List<IPluggableScopeNodeExtension>();

            var registryHelper = IoC.Resolve<IRegistryHelper>();
            var assemblyHelper = IoC.Resolve<IAssemblyHelper>();

            var installDir = GetInstallDir(registryHelper);

            const string registryPluginRoot = "SOFTWARE\\Obrotro\\DeliveryServicesManagement\\Plugins\\{0}\\Extensions";
            var pluginRegistryKey = String.Format(registryPluginRoot, plugin.PluginName);

            var pluginSubkeys = GetExtensionsToLoad(registryHelper, plugin.AdminConsoleMode, pluginRegistryKey);

            foreach (var pluginSubkey in pluginSubkeys)
            {
                // Builds Plugins\{plugin}\Extensions\{extension}; the default value of that key
                // names the extension's assembly file.
                var extensionKey = string.Format(pluginRegistryKey + @"\{0}", pluginSubkey);
                var mmcAssemblyFile = registryHelper.GetStringFromLocalMachine(extensionKey, "");
                var absoluteAssemblyPath = Path.Combine(installDir, mmcAssemblyFile);

                Logger.TraceInfo("PluginDiscovery.DiscoverPluginExtensions: Found {0} at {1}", 
                    pluginSubkey, absoluteAssemblyPath);

                var classes = assemblyHelper.GetAttributedObjectsFromAssembly<PluggableScopeNodeExtensionAttribute, IPluggableScopeNodeExtension>(
                    absoluteAssemblyPath, IsPluggableScopeNodeExtension);

                nodes.AddRange(classes);
            }

            return nodes;
        }

        /// <summary>
        /// Same scheme as DiscoverPluginExtensions but under the ViewExtensions subkey, keyed by
        /// the name and mode of the scope node that owns the view.
        /// </summary>
        public IList<IPluggableScopeNodeViewExtension> DiscoverViewExtensions(
            IPluggableScopeNodeView pluginView)
        {
            Logger.TraceInfo("PluginDiscovery.DiscoverViewExtensions: {0}", pluginView.PluggableScopeNode.PluginName);

            var newExtensions = new List<IPluggableScopeNodeViewExtension>();

            var registryHelper = IoC.Resolve<IRegistryHelper>();
            var assemblyHelper = IoC.Resolve<IAssemblyHelper>();

            var installDir = GetInstallDir(registryHelper);

            const string registryPluginRoot = "SOFTWARE\\Obrotro\\DeliveryServicesManagement\\Plugins\\{0}\\ViewExtensions";
            var pluginName = pluginView.PluggableScopeNode.PluginName;
            var pluginRegistryKey = String.Format(registryPluginRoot, pluginName);

            var pluginSubkeys = GetExtensionsToLoad(registryHelper, pluginView.PluggableScopeNode.AdminConsoleMode, pluginRegistryKey);

            foreach (var pluginSubkey in pluginSubkeys)
            {
                var extensionKey = string.Format(pluginRegistryKey + @"\{0}", pluginSubkey);
                var mmcAssemblyFile = registryHelper.GetStringFromLocalMachine(extensionKey, "");
                var absoluteAssemblyPath = Path.Combine(installDir, mmcAssemblyFile);

                Logger.TraceInfo("PluginDiscovery.DiscoverViewExtensions: Found {0} at {1}", 
                    pluginSubkey, absoluteAssemblyPath);

                var classes = assemblyHelper.GetAttributedObjectsFromAssembly
                    <PluggableScopeNodeViewExtensionAttribute,IPluggableScopeNodeViewExtension>(
                    absoluteAssemblyPath, IsPluggableScopeNodeViewExtension);

                newExtensions.AddRange(classes);
            }

            return newExtensions;
        }

        /// <summary>
        /// Collects one group of extension types per WizardExtensions subkey. A subkey's optional
        /// DependentUpon value names another subkey, and OrderedListHelper arranges the groups by
        /// these links before they are flattened.
        /// </summary>
        public IList<IPluggableWizardExtension> DiscoverWizardExtensions(
            IPluggableScopeNode plugin)
        {
            Logger.TraceInfo("PluginDiscovery.DiscoverWizardExtensions: {0}", plugin.PluginName);

            var dependentWizardExtensions = new List<DependentWizardExtension>();

            var registryHelper = IoC.Resolve<IRegistryHelper>();
            var assemblyHelper = IoC.Resolve<IAssemblyHelper>();

            var installDir = GetInstallDir(registryHelper);

            const string registryPluginRoot = "SOFTWARE\\Obrotro\\DeliveryServicesManagement\\Plugins\\{0}\\WizardExtensions";
            var pluginRegistryKey = String.Format(registryPluginRoot, plugin.PluginName);

            var pluginSubkeys = GetExtensionsToLoad(registryHelper, plugin.AdminConsoleMode, pluginRegistryKey);

            foreach (var pluginSubkey in pluginSubkeys)
            {
                Logger.TraceInfo("PluginDiscovery.DiscoverWizardExtensions: wizardExtensionName    ={0}", pluginSubkey);
                var extensionKey = string.Format(pluginRegistryKey + @"\{0}", pluginSubkey);
                var wizardExtensionFile = registryHelper.GetStringFromLocalMachine(extensionKey, "");
                Logger.TraceInfo("PluginDiscovery.DiscoverWizardExtensions: extensionKey           ={0}", extensionKey);
                Logger.TraceInfo("PluginDiscovery.DiscoverWizardExtensions: wizardExtensionFile    ={0}", wizardExtensionFile);
                // The DependentUpon value is passed unchanged to the ordering step as
                // InsertRelativeToId.
                var dependentUpon = registryHelper.GetStringFromLocalMachine(extensionKey, "DependentUpon");
                Logger.TraceInfo("PluginDiscovery.DiscoverWizardExtensions: dependentUpon          ={0}", dependentUpon);

                var wizardExtensionLocation = Path.Combine(installDir, wizardExtensionFile);
                Logger.TraceInfo("PluginDiscovery.DiscoverWizardExtensions: wizardExtensionLocation={0}", wizardExtensionLocation);
                
                IList<IPluggableWizardExtension> classes = assemblyHelper
                    .GetAttributedObjectsFromAssembly<PluggableScopeNodeWizardExtensionAttribute, IPluggableWizardExtension>(
                        wizardExtensionLocation, 
                        IsPluggableWizardExtension);

                // All types from one assembly stay together under the subkey name, so they move as
                // a unit when the groups are reordered.
                var depWE = new DependentWizardExtension
                {
                    Name = pluginSubkey,
                    DependentUpon = dependentUpon,
                    Extensions = classes
                };

                dependentWizardExtensions.Add(depWE);
            }

            var orderedExtensions =
                OrderedListHelper.OrderList(dependentWizardExtensions);

            var newExtensions = new List<IPluggableWizardExtension>();

            // Flattening keeps the group order from OrderList and, within a group, the order the
            // assembly helper returned.
            foreach (var ext in orderedExtensions)
            {
                newExtensions.AddRange(ext.Extensions);   
            }

            return newExtensions;
        }

        /// <summary>
        /// Returns the plugin subkeys to load for the given mode. Disabled plugins are skipped
        /// (IsEnabled defaults to true when absent), as is the plugin named parentName itself.
        /// SoloFirstUse keeps only plugins flagged IsFirstUsePlugin, and InitialConfiguration only
        /// those with SupportsInitialConfigMode, both regardless of Parent. SoloRun and any other
        /// mode keep plugins whose Parent value equals parentName. For example, with parentName
        /// "Root", a plugin whose Parent is "Root" loads in SoloRun, but one whose Parent is
        /// another plugin does not.
        /// </summary>
        private static List<string> GetPluginsToLoad(
            IRegistryHelper registryHelper, 
            OperationMode mode, 
            string parentName)
        {
            var allPlugins = registryHelper.GetSubKeyNamesFromLocalMachine("SOFTWARE\\Obrotro\\DeliveryServicesManagement\\Plugins");

            var runPlugins = new List<string>();
            var initPlugins = new List<string>();

            foreach (var pluginName in allPlugins)
            {
                var isEnabled = registryHelper.GetBoolFromLocalMachine(
                                    string.Format("SOFTWARE\\Obrotro\\DeliveryServicesManagement\\Plugins\\{0}",
                                    pluginName), "IsEnabled", true);

                if (!isEnabled)
                {
                    continue;
                }

                // parentName must not be null. Equals compares ordinally and case-sensitively,
                // here and for Parent below, so names must match the subkey's exact casing.
                if (parentName.Equals(pluginName))
                {
                    continue;
                }

                var isFirstUse = registryHelper.GetBoolFromLocalMachine(
                                    string.Format("SOFTWARE\\Obrotro\\DeliveryServicesManagement\\Plugins\\{0}",
                                    pluginName), "IsFirstUsePlugin", false);

                // A continue inside this switch skips to the next plugin in the foreach, not just
                // out of the switch.
                switch (mode)
                {
                    case OperationMode.SoloFirstUse:
                        if (!isFirstUse)
                        {
                            continue;
                        }
                        runPlugins.Add(pluginName);
                        break;
                    case OperationMode.InitialConfiguration:
                        var supportsInitialConfigMode = registryHelper.GetBoolFromLocalMachine(
                                                            string.Format("SOFTWARE\\Obrotro\\DeliveryServicesManagement\\Plugins\\{0}",
                                                                          pluginName),
                                                            "SupportsInitialConfigMode", false);
                        if (!supportsInitialConfigMode)
                        {
                            continue;
                        }
                        initPlugins.Add(pluginName);
                        break;
                    case OperationMode.SoloRun:
                    default:
                        var pluginParent = registryHelper.GetStringFromLocalMachine(
                            string.Format("SOFTWARE\\Obrotro\\DeliveryServicesManagement\\Plugins\\{0}",
                                          pluginName), "Parent");
                        if (parentName.Equals(pluginParent))
                        {
                            initPlugins.Add(pluginName);
                        }
                        break;
                }
            }

            // Only one of the two lists is filled for a given mode: runPlugins for SoloFirstUse,
            // initPlugins otherwise. This picks the one that was filled.
            var subKeysToRun = new List<string>();

            if (mode == OperationMode.SoloFirstUse)
                subKeysToRun.AddRange(runPlugins);
            else
                subKeysToRun.AddRange(initPlugins);

            return subKeysToRun;
        }

        /// <summary>
        /// Unlike GetPluginsToLoad, this applies no Parent or first-use filter, so every enabled
        /// subkey loads. The exception is InitialConfiguration mode, which also needs
        /// SupportsInitialConfigMode set to true, as it defaults to false.
        /// </summary>
        private static List<string> GetExtensionsToLoad(IRegistryHelper registryHelper, OperationMode mode, string registryPluginRoot)
        {
            var pluginSubkeys = registryHelper.GetSubKeyNamesFromLocalMachine(registryPluginRoot);
            var subKeysToRun = new List<string>();

            foreach (var pluginSubkey in pluginSubkeys)
            {
                var key = String.Format(registryPluginRoot + @"\{0}", pluginSubkey);
                var isEnabled = registryHelper.GetBoolFromLocalMachine(key, "IsEnabled", true);
                if (!isEnabled)
                {
                    continue;
                }

                var shouldRun = true;
                if (mode == OperationMode.InitialConfiguration)
                {
                    shouldRun = registryHelper.GetBoolFromLocalMachine(key, "SupportsInitialConfigMode", false);
                }

                if (!shouldRun)
                {
                    continue;
                }

                subKeysToRun.Add(pluginSubkey);
            }
            return subKeysToRun;
        }

        /// <summary>
        /// Type.IsAbstract is also true for interfaces, so the check admits only concrete classes
        /// that implement the extension interface.
        /// </summary>
        private static bool IsPluggableWizardExtension(Type type)
        {
            return (!type.IsAbstract) && typeof (IPluggableWizardExtension).IsAssignableFrom(type);
        }

        private static bool IsPluggableScopeNodeViewExtension(Type type)
        {
            Logger.TraceInfo(string.Format("Checking '{0}' against IPluggableScopeNodeViewExtension", type.FullName));
            return (!type.IsAbstract) && typeof(IPluggableScopeNodeViewExtension).IsAssignableFrom(type);
        }

        private static bool IsPluggableScopeNodeExtension(Type type)
        {
            Logger.TraceInfo(string.Format("Checking '{0}' against IPluggableScopeNodeExtension", type.FullName));
            return (!type.IsAbstract) && typeof(IPluggableScopeNodeExtension).IsAssignableFrom(type);
        }

        /// <summary>
        /// Tests against the PluggableScopeNodeBase class rather than the IPluggableScopeNode
        /// interface, so a type that implements only the interface is not picked up.
        /// </summary>
        private static bool IsPluggableScopeNode(Type type)
        {
            Logger.TraceInfo(string.Format("Checking '{0}' against PluggableScopeNodeBase"
                , type.FullName)); 
            return !type.IsAbstract && typeof(PluggableScopeNodeBase).IsAssignableFrom(type);
        }

        /// <summary>
        /// Read on every discovery call. A null or empty value throws
        /// DeliveryServicesAdminException, since every assembly path is resolved against it.
        /// </summary>
        private static string GetInstallDir(IRegistryHelper registryHelper)
        {
            var installDir = registryHelper.GetStringFromLocalMachine("SOFTWARE\\Obrotro\\DeliveryServicesManagement", 
                "InstallDir");

            if (string.IsNullOrEmpty(installDir))
            {
                throw new DeliveryServicesAdminException(Resources.DeliveryServicesNode_No_install_dir);
            }

            return installDir;
        }

        /// <summary>
        /// Adapts one wizard extension group to IOrderedListItem. Id is the subkey name,
        /// InsertRelativeToId is the DependentUpon value, and InsertBefore is always false, so a
        /// group asks to be placed after the one it names.
        /// </summary>
        private class DependentWizardExtension : IOrderedListItem
        {
            internal string Name { get; set; }
            internal string DependentUpon { get; set; }
            internal IList<IPluggableWizardExtension> Extensions { get; set; }

            #region Implementation of IOrderedListItem

            public string Id
            {
                get { return Name; }
            }

            public string InsertRelativeToId
            {
                get { return DependentUpon; }
            }

            public bool InsertBefore
            {
                get { return false; }
            }
            #endregion
        }
    }
}
