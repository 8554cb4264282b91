/*
 * Connects the package subsystem to the engine. Initialize builds the package and task factories
 * and registers them, along with other package services, with ServiceLocator; engine events then
 * drive the rest. On config_ready it collects extra package types from other extensions, builds
 * every package from the configuration and gathers their property help into UsageInfo. Later
 * events refresh package states or record a package awaiting reboot. Command-line processing reads
 * CommandLineArgs.* entries from Engine.PropertyStore and enables or disables packages through the
 * package factory, while task lookups go to the task factory, so Initialize must run before any of
 * these.
 */
namespace Obrotro.Velbelia.Package {
    using System;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using System.ComponentModel;
    using System.Collections.Generic;
    using Obrotro.Velbelia.Common;
    using Obrotro.Velbelia.Package.WindowsInstaller;
    using Obrotro.Velbelia.Package.WindowsInstaller.Implementations;
    using Obrotro.Velbelia.Package.Implementations;
    using Obrotro.Velbelia;

    [ExtensionInfo(ExtensionType.TaskProvider)]
    public class PackageExtension : VelbeliaExtension, IConfigValidator, ITaskProvider, ICommandLineProcessor, IPackageProvider {
        #region XML Namespace
        /// <summary>
        /// The XML namespace of the configuration this extension parses
        /// </summary>
        public const string VelbeliaNamespace = "http://www.obrotro.com/velbelia/velbelia-1.0";

        #region XML Attributes
        private const string CommandLineArgsInstall = "CommandLineArgs.install";
        private const string CommandLineArgsInstallAbbreviated = "CommandLineArgs.i";
        private const string CommandLineArgsExclude = "CommandLineArgs.exclude";
        private const string CommandLineArgsExcludeAbbreviated = "CommandLineArgs.x";
        private const string CommandLineArgsInstallAll = "all";
        private const string CommandLineArgsInstallOnly = "install";
        private const string CommandLineArgsInstallAbbreviatedOnly = "i";
        private const string SelectedPackagesKey = "Packages.Selected";

        private const string RebootPendingPackageKey = "RebootPending.Package";
        #endregion
        #endregion
        #region Fields
        /// <summary>
        /// Separators for Id lists given to /install, /exclude and /uninstall: 'A,B' and 'A:B' both
        /// yield A and B, and an Id that itself contains '.' is split into two parts.
        /// </summary>
        private char[] InstallFlagSeperators = new char[] { ':', ',', '.' };
        private IPackageFactory _pFactory;
        private ITaskFactory _tFactory;
        #endregion //Fields

        public XmlNamespaceManager NamespaceManager { get; set; }

        public PackageExtension() {
        }

        /// <summary>
        /// Factories passed here are used as they are and, unlike those Initialize builds, are not
        /// registered with ServiceLocator.
        /// </summary>
        public PackageExtension(IPackageFactory pFactory, ITaskFactory tFactory) {
            _pFactory = pFactory;
            _tFactory = tFactory;
        }

        /// <summary>
        /// Creates the factories and registers the package services.
        /// </summary>
        public override void Initialize() {
            // Engine is needed for the configuration name table, the factories and the property
            // store used by every later step.
            if (Engine == null) {
                throw new VelbeliaException(
                    "The Engine property must be set for PackageExtension to initialize properly.");
            }
            // The prefix x lets XPath queries against the configuration address elements in
            // VelbeliaNamespace.
            NamespaceManager = new XmlNamespaceManager(Engine.Configuration.NameTable);
            NamespaceManager.AddNamespace("x", VelbeliaNamespace);

            if (_pFactory == null) {
                _pFactory = new PackageFactory(Engine);
                ServiceLocator.RegisterService<IPackageFactory>(_pFactory);
            }
            // The handler factory is created and registered only on this path, so an injected task
            // factory leaves IHandlerFactory unregistered here.
            if (_tFactory == null) {
                var handlerFactory = new HandlerFactory(this);
                ServiceLocator.RegisterService<IHandlerFactory>(handlerFactory);
                _tFactory = new TaskFactory(Engine, _pFactory, handlerFactory);
                ServiceLocator.RegisterService<ITaskFactory>(_tFactory);
            }

            // Registering itself lets other components query packages through GetPackagesWhere and
            // trigger Refresh.
            ServiceLocator.RegisterService<IPackageProvider>(this);

            // this is used by all available packages, register it here once
            ServiceLocator.RegisterService<IInstaller>(new InstallerImp());
            ServiceLocator.RegisterService<IDatabase>(new DatabaseImp());
            ServiceLocator.RegisterService<IPackageEventing>(new PackageEventing(Engine));

            ServiceLocator.RegisterService<IPackageErrors>(new PackageErrors());
        }

        /// <summary>
        /// This method is called to handle extension events
        /// </summary>
        /// <param name="eventName">The name of the event</param>
        /// <param name="eventArgs">The parameter data associated with the event</param>
        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs) {
            // Event names not listed here are ignored.
            switch (eventName) {
                // Order matters: types from other extensions must be registered before
                // CreatePackages matches the configuration against the factory's expressions, and
                // BuildUsageInfo reads the packages just created.
                case "config_ready":
                    GetNewPackageTypes();
                    CreatePackages();
                    BuildUsageInfo();
                    break;
                case "detection_ready":
                case "refresh_package_state":
                    RefreshPackageStates();
                    break;
                case "detect_msi":
                    RefreshMsiPackageStates();
                    break;
                case "schedule_reboot":
                    // Only an IPackage under the Package key is recorded; null args, a missing key
                    // or another value type leave the property store unchanged, and a later call
                    // overwrites the earlier Id.
                    if (eventArgs != null && eventArgs.ContainsKey("Package")) {
                        var package = eventArgs["Package"] as IPackage;
                        if (package != null) {
                            Engine.PropertyStore[RebootPendingPackageKey] = package.Id;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Merges PropertyHelp of every IBasicPackage into one name-to-text map; when two packages
        /// describe the same property, the one enumerated later wins. The result is formatted under
        /// an 'Install properties:' heading after a blank line and appended to UsageInfo.
        /// </summary>
        private void BuildUsageInfo() {
            var props = new Dictionary<string, string>();
            var allBasicPackages = _pFactory.GetPackageWhere(o => o is IBasicPackage);
            foreach (IBasicPackage pkg in allBasicPackages) {
                foreach (var entry in pkg.PropertyHelp) {
                    props[entry.Key] = entry.Value;
                }
            }
            var formatter = new HelpTextFormatter();
            formatter.AddLine();
            formatter.AddParameters("Install properties:", props);
            foreach (var line in formatter.Output) {
                UsageInfo.Add(line);
            }
        }

        /// <summary>
        /// Broadcasts an event for any additional package types, and 
        /// registers each of these types with the package factory.
        /// </summary>
        private void GetNewPackageTypes() {
            Dictionary<string, object> typeMapping = new Dictionary<string, object>();
            // Listeners fill the shared dictionary with XPath expression keys and Type values,
            // which RegisterNewTypes then hands to the factory.
            Engine.BroadcastEvent("provide_pkg_types", typeMapping);
            RegisterNewTypes(typeMapping);
        }

        private void RegisterNewTypes(Dictionary<string, object> typeMapping) {
            // Values that are not Type objects are skipped, and Register itself drops types that
            // do not implement IPackage.
            foreach (var entry in typeMapping) {
                var type = entry.Value as Type;
                if (type != null) {
                    _pFactory.Register(entry.Key, type);
                }
            }
        }

        /// <summary>
        /// Creates all packages from the configuration.
        /// </summary>
        private void CreatePackages() {
            _pFactory.CreateAllPackages();
        }

        /// <summary>
        /// Updates the state of all packages; i.e. checks if the
        /// are installed or not (among other things).
        /// </summary>
        private void RefreshPackageStates() {
            RefreshPackageStatesWhere(o => true);
        }

        private void RefreshMsiPackageStates() {
            // Answers detect_msi by refreshing only MsiPackage instances, leaving other package
            // kinds untouched.
            RefreshPackageStatesWhere(o => o is MsiPackage);
        }

        private void RefreshPackageStatesWhere(Predicate<IPackage> filter) {
            foreach (var package in _pFactory.GetPackageWhere(filter)) {
                package.RefreshState();
            }
        }

        /// <summary>
        /// Checks the configuration for repeated Ids and throws one VelbeliaException listing every
        /// offending element; it builds its own namespace manager rather than using
        /// NamespaceManager.
        /// </summary>
        public void ValidateConfigXml() {
            XmlDocument xmlDoc = Engine.Configuration;
            XPathNavigator nav = xmlDoc.CreateNavigator();

            XPathNodeIterator nodeIt;
            XmlNamespaceManager namespaceMgr = new XmlNamespaceManager(nav.NameTable);

            namespaceMgr.AddNamespace("x", VelbeliaNamespace);

            bool valid = true;
            StringBuilder sb = new StringBuilder();

            // Duplicate package ids
            nodeIt = nav.Select("//x:Package[@Id = preceding-sibling::x:Package/@Id]",
                namespaceMgr);
            // The predicate matches a Package whose Id equals that of any earlier sibling, so only
            // repeats are listed: siblings with Ids A, B, A report just the third element, and
            // equal Ids under different parents are not compared.
            if (nodeIt.Count > 0) {
                valid = false;
                foreach (XPathNavigator node in nodeIt) {
                    sb.AppendLine(node.OuterXml);
                }
            }

            // Same check for Property elements within one Package, so two packages may each
            // declare a Property with the same Id.
            nodeIt = nav.Select("//x:Package/x:Property[@Id = preceding-sibling::x:Property/@Id]",
                namespaceMgr);
            if (nodeIt.Count > 0) {
                valid = false;
                foreach (XPathNavigator node in nodeIt) {
                    sb.AppendLine(node.OuterXml);
                }
            }

            // Both checks run before throwing, so one message covers duplicates of either kind.
            if (!valid) {
                string message = "Package extension encountered an XML error." +
                    "  Please review the configuration files. Errant elements: \r\n" +
                    sb.ToString();
                throw new VelbeliaException(message);
            }
        }

        /// <summary>
        /// Registers this extension as the provider of every task
        /// signature known to the task factory.
        /// </summary>
        public Dictionary<string, ITaskProvider> FindTasks() {
            Dictionary<string, ITaskProvider> supportedTasks =
                new Dictionary<string, ITaskProvider>();
            // Dictionary.Add throws ArgumentException if a signature repeats.
            foreach (string signature in _tFactory.KnownSignatures) {
                supportedTasks.Add(signature, this);
            }
            return supportedTasks;
        }

        public WorkflowItem CreateWorkflowItem(string xmlSignature) {
            return _tFactory.CreateWorkflowItem(xmlSignature);
        }

        /// <summary>
        /// Each array lists an option's accepted spellings; any one of them present counts as the
        /// option being set.
        /// </summary>
        private static string[] SlashInstall = new string[] { "install", "i" };
        private static string[] SlashExclude = new string[] { "exclude", "x" };
        private static string[] SlashUninstall = new string[] { "uninstall", "u" };
        private static string[] SlashHelp = new string[] { "help", "h", "?" };
        private static string[] SlashSilent = new string[] { "silent" };

        public void ProcessCommandLine() {
            // With /help nothing is validated or selected.
            if (ParameterIsSet(SlashHelp)) {
                return;
            }

            bool install = ParameterIsSet(SlashInstall);
            bool uninstall = ParameterIsSet(SlashUninstall);
            bool exclude = ParameterIsSet(SlashExclude);

            // /silent without /install or /uninstall is rejected; without /silent, giving neither
            // is accepted and leaves the selection untouched.
            if (!install && !uninstall && ParameterIsSet(SlashSilent)) {
                throw new VelbeliaCommandLineException("No action was specified. Please use /install or /uninstall.");
            }

            if (install) {
                if (uninstall) {
                    throw new VelbeliaCommandLineException("Parameters /install and /uninstall cannot be used at the same time.");
                }
            }

            // /exclude is only processed alongside /install, so it is rejected with /uninstall;
            // /exclude with neither option passes and has no effect.
            if (uninstall) {
                if (exclude) {
                    throw new VelbeliaCommandLineException("Parameters /uninstall and /exclude cannot be used at the same time.");
                }
            }

            if (install) {
                string idList = string.Empty;
                GetParameter(SlashInstall, out idList);

                // An empty list or 'all' in any case leaves each package's default selection in
                // place; otherwise each listed Id is enabled, e.g. the value 'A,B' enables A and
                // B.
                if (!string.IsNullOrEmpty(idList) && idList.ToLower() != CommandLineArgsInstallAll) {
                    SelectPackages(idList);
                }

                if (exclude) {
                    string excludeInfo = string.Empty;
                    GetParameter(SlashExclude, out excludeInfo);
                    DeselectPackages(excludeInfo);
                }
            } else if (uninstall) {
                string idList = string.Empty;
                if (!GetParameter(SlashUninstall, out idList)) {
                    throw new VelbeliaCommandLineException("Parameter /uninstall must be specified with one or more items to remove.");
                } else {
                    SelectPackages(idList);
                }
            }
        }

        private bool ParameterIsSet(string[] parameterNames) {
            foreach (string parameterName in parameterNames) {
                if (Engine.PropertyStore.ContainsKey("CommandLineArgs." + parameterName)) { // already lowercase 
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the first spelling present and returns true; a stored value equal to the spelling
        /// itself, such as 'install' under CommandLineArgs.install, comes back as empty. When no
        /// spelling is present the value is empty and the result false.
        /// </summary>
        private bool GetParameter(string[] parameterNames, out string value) {
            foreach (string parameterName in parameterNames) {
                string propertyKey = "CommandLineArgs." + parameterName.ToLower();
                if (Engine.PropertyStore.TryGetValue(propertyKey, out value)) {
                    if (value == parameterName) {
                        value = string.Empty;
                    }
                    return true;
                }
            }
            value = string.Empty;
            return false;
        }

        private void SelectPackages(string idList) {
            // An unknown Id aborts with an error naming it, and packages enabled before the
            // failing Id stay enabled.
            string[] ids = idList.Split(InstallFlagSeperators);
            foreach (string id in ids) {
                IPackage package = _pFactory.GetPackage(id);
                if (package == null) {
                    throw new VelbeliaCommandLineException("Component " + id + " was not found. Please make sure the identifier is correct.");
                }
                if (!package.Enable()) {
                    string error;
                    // When Packages.Errors.0 is present in the property store its text becomes the
                    // error; otherwise a generic message names the package.
                    if (!Engine.PropertyStore.TryGetValue("Packages.Errors.0", out error)) {
                        error = "Component '" + package.DisplayName + "' could not be selected.";
                    }
                    throw new VelbeliaCommandLineException(error);
                }
            }
        }

        private void DeselectPackages(string idList) {
            string[] ids = idList.Split(InstallFlagSeperators);
            foreach (string id in ids) {
                IPackage package = _pFactory.GetPackage(id);
                // Unlike SelectPackages, an unknown Id here is skipped silently; only a refused
                // Disable throws.
                if (package != null) {
                    if (!package.Disable()) {
                        string error;
                        if (!Engine.PropertyStore.TryGetValue("Packages.Errors.0", out error)) {
                            error = "Component '" + package.DisplayName + "' could not be deselected.";
                        }
                        throw new VelbeliaCommandLineException(error);
                    }
                }
            }
        }

        /// <summary>
        /// The returned sequence is filtered lazily by the factory, so it reflects the package list
        /// at enumeration time.
        /// </summary>
        public IEnumerable<IPackage> GetPackagesWhere(Predicate<IPackage> match) {
            return _pFactory.GetPackageWhere(match);
        }

        public void Refresh() {
            // Package states are not refreshed here directly; HandleEvent refreshes them on
            // detection_ready or refresh_package_state.
            Engine.BroadcastEvent("refresh_detection", null);
        }
    }
}
