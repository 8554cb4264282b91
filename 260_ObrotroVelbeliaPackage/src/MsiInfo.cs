/*
 * Detects the install state of an MSI package. Product code, version and upgrade code are read
 * from the MSI file at Source through IDatabase or, when the file is missing or unreadable, from
 * data that IRegistrar holds for the package Id. With the file readable, its version is compared
 * with a product installed under the same upgrade code to choose Installed, ReadyUpgrade or
 * LaterVersionInstalled. The three codes stay cached on the object once read.
 */
namespace Obrotro.Velbelia.Package
{
    using System;
    using System.ComponentModel;
    using System.Xml.XPath;
    using Obrotro.Velbelia.Common;
    using Obrotro.Velbelia.Package.WindowsInstaller;

    public class MsiInfo : PackageInfo
    {
        private string _packagePath;
        private IInstaller _installerService;
        private IDatabase _dbService;
        private IFileSystem _fileSystem;
        private IRegistrar _registrar;

        public MsiInfo(XPathNavigator node)
            : base(node)
        {
            // Source is read directly from node, so node must be positioned on the package
            // element; it is moved back afterwards.
            if (!node.MoveToAttribute("Source", string.Empty) || string.IsNullOrEmpty(node.Value))
            {
                throw new ArgumentException("An MSI <Package /> element must have a valid Source attribute.");
            }
            PackagePath = node.Value;
            node.MoveToParent();

            // The services come from ServiceLocator; only _registrar is checked for null before
            // use.
            _dbService = ServiceLocator.GetService<IDatabase>();
            _fileSystem = ServiceLocator.GetService<IFileSystem>();
            _installerService = ServiceLocator.GetService<IInstaller>();
            _registrar = ServiceLocator.GetService<IRegistrar>();

        }
        
        public string ProductCode { get; private set; }
        public string ProductVersion { get; private set; }
        public string UpgradeCode { get; private set; }

        public PackageState GetPackageState()
        {
            if (PackagePathIsValid() && ReadMsiProperties())
            {
                // new Version throws when ProductVersion is not a dotted numeric version such as
                // 1.2.3.
                Version ourVersion = new Version(ProductVersion);
                foreach (string id in _installerService.FindRelatedProducts(UpgradeCode))
                {
                    string installedVersionString = _installerService.GetVersion(id);
                    Version installedVersion = new Version(installedVersionString);

                    if (ourVersion == installedVersion)
                    {
                        return PackageState.Installed;
                    }
                    else if (ourVersion > installedVersion)
                    {
                        return PackageState.ReadyUpgrade;
                    }
                    else
                    {
                        return PackageState.LaterVersionInstalled;
                    }
                }
            }
            else if (ReadPropertiesFromRegistration())
            {
                return PackageState.Installed;
            }

            return PackageState.NotInstalled;
        }

        private bool ReadPropertiesFromRegistration()
        {
            if (_registrar == null) 
            {
                return false;
            }

            string pc = string.Empty;
            string pv = string.Empty;
            string uc = string.Empty;
            var packageData = _registrar.GetPackageData(Id);

            // All three keys must be present; otherwise the properties keep their earlier values.
            bool success = packageData.TryGetValue("ProductCode", out pc)
                && packageData.TryGetValue("ProductVersion", out pv)
                && packageData.TryGetValue("UpgradeCode", out uc);

            if (success)
            {
                ProductCode = pc;
                ProductVersion = pv;
                UpgradeCode = uc;
            }

            return success;
        }

        private bool PackagePathIsValid()
        {
            // A missing file is logged as an error and makes GetPackageState fall back to the
            // registration data.
            var valid = _fileSystem.FileExists(PackagePath);
            if (!valid)
            {
                WriteLog(LogCategory.Error, "'{0}' is not a valid path or the MSI package does not exist.", PackagePath);
            }
            return valid;
        }

        private bool ReadMsiProperties()
        {
            // Once all three values are set, whether by an earlier read or from registration data,
            // the file is not read again.
            if (!string.IsNullOrEmpty(ProductCode) && !string.IsNullOrEmpty(ProductVersion) && !string.IsNullOrEmpty(UpgradeCode))
            {
                return true;
            }

            // Only Win32Exception is caught, and any property assigned before the failure stays
            // set.
            try
            {
                ProductCode = _dbService.GetProperty(PackagePath, "ProductCode");
                ProductVersion = _dbService.GetProperty(PackagePath, "ProductVersion");
                UpgradeCode = _dbService.GetProperty(PackagePath, "UpgradeCode");
                return true;
            }
            catch (Win32Exception ex)
            {
                WriteLog(LogCategory.Warning, "An error occurred while reading MSI {0}. {1}", PackagePath, ex.Message);
            }
            return false;
        }

        private static void HandleWin32Exception(Win32Exception ex)
        {
            switch (ex.ErrorCode)
            {
                case 2: // ERROR_FILE_NOT_FOUND
                    break;

                case 3: // ERROR_PATH_NOT_FOUND
                    break;

                case 4: // ERROR_TOO_MANY_OPEN_FILES
                    break;

                case 5: // ERROR_ACCESS_DENIED
                    break;
            }
        }

        private static void WriteLog(LogCategory category, string message, params object[] args)
        {
            // Every message gets the [MsiInfo] prefix and is formatted with args by the log.
            VelbeliaLog.Instance.Write(category, "[MsiInfo] " + message, args);
        }

        private string PackagePath
        {
            get
            {
                // Expands the stored path twice, with the second pass applied to the result of the
                // first.
                return Expression.EvaluateString(Expression.EvaluateString(_packagePath));
            }

            set
            {
                _packagePath = value;
            }
        }
    }
}
