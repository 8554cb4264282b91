/*
 * Reads the fields every velbelia package element carries and, for executable packages, works out
 * whether the declared product version is installed. PackageInfo takes Id and Condition from
 * attributes, and the display texts and constraints from child elements in the velbelia-1.0
 * namespace. ExeInfo picks one detection mode at construction, from the children present, and
 * obtains IInstaller and IRegistry from ServiceLocator. GetPackageState and QueryUninstallString
 * then branch on that mode. They find a system version through Windows Installer, the uninstall
 * registry keys or the IRegistrar cache, and compare it part by part with ProductVersion.
 */
using System;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Package;
using System.Xml.XPath;
using Obrotro.Velbelia.Package.WindowsInstaller;
using System.Collections.ObjectModel;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Holds the fields shared by every package element: Id, condition, detection string, display
    /// texts and constraints. All values are read from the velbelia-1.0 namespace when the object is
    /// built.
    /// </summary>
    public class PackageInfo
    {
        /// <summary>
        /// Id and Condition come from attributes with no namespace and are empty when absent.
        /// DisplayName falls back to Id, the three display texts pass through
        /// Expression.EvaluateString, and DetectionString is kept as written.
        /// </summary>
        public PackageInfo(XPathNavigator node)
        {
            Id = node.GetAttribute("Id", string.Empty);
            Condition = node.GetAttribute("Condition", string.Empty);

            DetectionString = GetChildValue(node, "DetectionString", string.Empty);

            DisplayName = Expression.EvaluateString(GetChildValue(node, "DisplayName", Id));
            HelpText = Expression.EvaluateString(GetChildValue(node, "HelpText", string.Empty));
            Notes = Expression.EvaluateString(GetChildValue(node, "Notes", string.Empty));

            ParseConstraints(node);
        }

        /// <summary>
        /// Parses all constraints defined under the Constraints element in the VELBELIA file.
        /// </summary>
        private void ParseConstraints(XPathNavigator node)
        {
            // Each Constraint child yields one constraint from its Condition and Reason children,
            // which are empty when missing. The navigator is moved down and brought back with one
            // MoveToParent per level entered, so it ends on the package element again; ExeInfo
            // relies on this when it reads more children after the base constructor.
            Constraints = new Collection<PackageConstraint>();
            if (node.MoveToChild("Constraints", "http://www.obrotro.com/velbelia/velbelia-1.0"))
            {
                if (node.MoveToChild("Constraint", "http://www.obrotro.com/velbelia/velbelia-1.0"))
                {
                    do
                    {
                        Constraints.Add(new PackageConstraint()
                        {
                            Expression = GetChildValue(node, "Condition", string.Empty),
                            Reason = GetChildValue(node, "Reason", string.Empty)
                        });
                    }
                    while (node.MoveToNext("Constraint", "http://www.obrotro.com/velbelia/velbelia-1.0"));
                    node.MoveToParent();
                }
                node.MoveToParent();
            }
        }

        /// <summary>
        /// Works on a clone so the caller's navigator stays put, and returns the child's string
        /// value or the default when the child is missing.
        /// </summary>
        private static string GetChildValue(XPathNavigator node, string childName, string defaultValue)
        {
            var n = node.Clone();
            return n.MoveToChild(childName, "http://www.obrotro.com/velbelia/velbelia-1.0") == true ? n.Value : defaultValue;
        }

        public string Id { get; private set; }
        public string Condition { get; private set; }
        public string DetectionString { get; private set; }
        public string DisplayName { get; private set; }
        public string HelpText { get; private set; }
        public string Notes { get; private set; }

        public Collection<PackageConstraint> Constraints { get; private set; }
    }

    /// <summary>
    /// Adds version detection and uninstall-command lookup for executable packages on top of the
    /// shared fields.
    /// </summary>
    public class ExeInfo : PackageInfo
    {
        /// <summary>
        /// Native registry view, tried by GetFullUninstallKey before the Wow6432Node view below.
        /// </summary>
        private const string UninstallKeyPath =
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private const string UninstallKeyPath32 =
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        private const string SystemComponentValue = @"SystemComponent";
        private const string UninstallStringValue = @"UninstallString";

        private string _uninstallSubKey;
        private string _upgradeCode;
        private string _versionString;
        private DetectionMode _detectMode;

        private IInstaller _installer;
        private IRegistry _registry;

        /// <summary>
        /// WindowsInstaller uses _upgradeCode, AddRemove uses _uninstallSubKey, and Registry uses
        /// cached data from IRegistrar.
        /// </summary>
        enum DetectionMode { WindowsInstaller, AddRemove, Registry }

        public ExeInfo(XPathNavigator node)
            : base(node)
        {
            // UpgradeCode takes precedence over UninstallKey. If neither is present, _detectMode
            // is Registry.
            if (GetChildValue(node, "UpgradeCode", out _upgradeCode))
            {
                _detectMode = DetectionMode.WindowsInstaller;
            }
            else if (GetChildValue(node, "UninstallKey", out _uninstallSubKey))
            {
                _detectMode = DetectionMode.AddRemove;
            }
            else
            {
                _detectMode = DetectionMode.Registry;
            }

            // An empty or missing ProductVersion makes GetPackageState report NotInstalled and
            // QueryUninstallString do nothing.
            GetChildValue(node, "ProductVersion", out _versionString);

            _installer = ServiceLocator.GetService<IInstaller>();
            _registry = ServiceLocator.GetService<IRegistry>();
        }

        public string UninstallKey { get; set; }
        public string UninstallString { get; set; }

        /// <summary>
        /// Fills UninstallKey and UninstallString only in the WindowsInstaller and AddRemove modes;
        /// in Registry mode both stay as they were.
        /// </summary>
        public void QueryUninstallString()
        {
            if (string.IsNullOrEmpty(_versionString))
            {
                return;
            }

            switch (_detectMode)
            {
                case DetectionMode.WindowsInstaller:
                    GetUninstallStringByMsi();
                    break;
                case DetectionMode.AddRemove:
                    GetUninstallStringByAddRemove();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Checks related products in the order returned and stops at the first whose version
        /// compares equal to ProductVersion, with "*" parts matching anything. That product's
        /// identifier is used as the uninstall subkey, and the loop ends there even if the key is
        /// not found.
        /// </summary>
        private void GetUninstallStringByMsi()
        {
            foreach (var product in _installer.FindRelatedProducts(_upgradeCode))
            {
                var productVersion = _installer.GetVersion(product);
                var v = new Version(productVersion);

                if (CompareVersions(productVersion, _versionString) == 0)
                {
                    string path;
                    if (!GetFullUninstallKey(product, out path))
                    {
                        break;
                    }
                    UninstallKey = path;
                    UninstallString = (string)_registry.GetValue(path, UninstallStringValue, string.Empty);
                    break;
                }
            }
        }

        private void GetUninstallStringByAddRemove()
        {
            string path;
            if (GetFullUninstallKey(_uninstallSubKey, out path))
            {
                UninstallKey = path;
                UninstallString = (string)_registry.GetValue(path, UninstallStringValue, string.Empty);
            }
        }

        /// <summary>
        /// Returns NotInstalled when there is no ProductVersion; otherwise it delegates to the mode
        /// chosen in the constructor.
        /// </summary>
        public PackageState GetPackageState()
        {
            if (string.IsNullOrEmpty(_versionString))
            {
                return PackageState.NotInstalled;
            }

            switch (_detectMode)
            {
                case DetectionMode.WindowsInstaller:
                    return GetStateFromMsi();
                case DetectionMode.AddRemove:
                    return GetStateFromAddRemove();
                default:
                    return GetStateFromRegistry();
            }
        }

        private PackageState GetStateFromMsi()
        {
            // Only the first related product is compared; its version decides the state, and any
            // further products are ignored.
            foreach (var product in _installer.FindRelatedProducts(_upgradeCode))
            {
                var productVersion = _installer.GetVersion(product);
                var state = GetStateFromVersions(_versionString, productVersion);
                return state;
            }
            // could not find a package with the same upgrade code, so this package is not installed.
            return PackageState.NotInstalled;
        }

        private PackageState GetStateFromAddRemove()
        {
            string path;
            if (!GetFullUninstallKey(_uninstallSubKey, out path))
            {
                return PackageState.NotInstalled;
            }

            // DisplayVersion under the found key is taken as the installed version and compared
            // with ProductVersion.
            var productVersion = (string)_registry.GetValue(path, @"DisplayVersion", string.Empty);
            return GetStateFromVersions(_versionString, productVersion);
        }

        private PackageState GetStateFromRegistry()
        {
            // Without an IRegistrar service, or without a non-empty cached ProductVersion for this
            // Id, the package counts as NotInstalled.
            var registrar = ServiceLocator.GetService<IRegistrar>();
            if (registrar != null)
            {
                var packageData = registrar.GetPackageData(Id);
                string cachedProductVersion = string.Empty;
                if (packageData.TryGetValue("ProductVersion", out cachedProductVersion))
                {
                    if (!string.IsNullOrEmpty(cachedProductVersion))
                    {
                        return GetStateFromVersions(_versionString, cachedProductVersion);
                    }
                }
            }
            return PackageState.NotInstalled;
        }

        /// <summary>
        /// Uses Version's equality and comparison operators: equal gives AlreadyInstalled, a
        /// greater velbelia version gives Upgradable, and anything else gives
        /// InstalledNewerVersion.
        /// </summary>
        private static PackageState GetStateFromVersions(Version versionInVelbelia, Version versionOnSystem)
        {
            //this is now a supported compare by the .Net Framework
            if (versionInVelbelia == versionOnSystem)
            {
                return PackageState.AlreadyInstalled;
            }

            if (versionInVelbelia > versionOnSystem)
            {
                return PackageState.Upgradable;
            }

            return PackageState.InstalledNewerVersion;
        }

        /// <summary>
        /// Maps the CompareVersions result: -1 means the velbelia version is higher, so Upgradable;
        /// 1 means the system has the newer one.
        /// </summary>
        private static PackageState GetStateFromVersions(string versionInVelbelia, string versionOnSystem)
        {
            switch (CompareVersions(versionInVelbelia, versionOnSystem))
            {
                case -1: // a > b
                    return PackageState.Upgradable;
                case 0: // a == b
                    return PackageState.AlreadyInstalled;
                case 1: // a < b
                    return PackageState.InstalledNewerVersion;
            }

            return PackageState.NotInstalled;
        }

        /// <summary>
        /// Compares dot-separated parts pairwise up to the shorter length, returning -1 when v1 is
        /// greater and 1 when v2 is greater. Parts that are "*" or not integers are skipped, and
        /// extra parts on the longer string are ignored. For example, "2.0" against "1.9.9" returns
        /// -1 at the first part, while "1.2.*" against "1.2.7" and "1.2" against "1.2.3" both
        /// return 0.
        /// </summary>
        private static int CompareVersions(string v1, string v2)
        {
            var v1Components = v1.Split(new[] { '.' });
            var v2Components = v2.Split(new[] { '.' });
            var minIndex = v1Components.Length < v2Components.Length ? v1Components.Length : v2Components.Length;
            for (int i = 0; i < minIndex; i++)
            {
                if (v1Components[i] != "*" &&
                    v2Components[i] != "*")
                {
                    int part1, part2;
                    if (int.TryParse(v1Components[i], out part1) &&
                        int.TryParse(v2Components[i], out part2))
                    {
                        if (part1 > part2)
                        {
                            return -1;
                        }

                        if (part2 > part1)
                        {
                            return 1;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns true with the native Uninstall path when that key exists, otherwise checks the
        /// Wow6432Node path; when neither exists, fullKey is left as the Wow6432Node path and false
        /// is returned. Subkey "Foo" is tried first as the native Uninstall path followed by \Foo.
        /// </summary>
        private bool GetFullUninstallKey(string subKey, out string fullKey)
        {
            fullKey = UninstallKeyPath + @"\" + subKey;
            if (_registry.KeyExists(fullKey))
            {
                return true;
            }

            fullKey = UninstallKeyPath32 + @"\" + subKey;
            return _registry.KeyExists(fullKey);
        }

        /// <summary>
        /// Unlike the base helper, this moves the caller's navigator into the child and back, so it
        /// ends where it started. It returns true for a present but empty child, leaving value
        /// empty.
        /// </summary>
        private static bool GetChildValue(XPathNavigator node, string childName, out string value)
        {
            value = string.Empty;
            if (node.MoveToChild(childName, "http://www.obrotro.com/velbelia/velbelia-1.0") == true)
            {
                value = node.Value == null ? string.Empty : node.Value;
                node.MoveToParent();
                return true;
            }
            return false;
        }
    }
}
