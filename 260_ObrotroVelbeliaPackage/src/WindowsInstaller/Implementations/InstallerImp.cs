using System.Collections.Generic;
using Obrotro.WindowsInstaller;

namespace Obrotro.Velbelia.Package.WindowsInstaller.Implementations
{
    /// <summary>
    /// The implementation of the <see cref="IInstaller" />.
    /// </summary>
    public partial class InstallerImp : IInstaller
    {
        /// <summary>
        /// Verbose mode together with the property dump records everything the installer logs,
        /// including property values.
        /// </summary>
        private static InstallLogMode s_defaultLogMode = InstallLogMode.FatalExit | InstallLogMode.Error | InstallLogMode.Warning | InstallLogMode.User | InstallLogMode.Info | InstallLogMode.OutOfDiskSpace | InstallLogMode.ActionStart | InstallLogMode.ActionData | InstallLogMode.PropertyDump | InstallLogMode.Verbose;
        /// <summary>
        /// Append keeps earlier content when the same log file is reused across several installs.
        /// </summary>
        private static InstallLogAttributes s_defaultLogAttributes = InstallLogAttributes.Append;

        /// <summary>
        /// Disables the verbose MSI log.
        /// </summary>
        public void DisableLog()
        {
            Installer.DisableLog();
        }

        /// <summary>
        /// Starts recording the MSI log to the supplied location.
        /// </summary>
        /// <param name="filePath"></param>
        public void EnableLog(string filePath)
        {
            // The log setting belongs to the Installer class as a whole, so it covers every later
            // install in the process until DisableLog is called.
            Installer.EnableLog(filePath, InstallerImp.s_defaultLogMode, InstallerImp.s_defaultLogAttributes);
        }

        /// <summary>
        /// Finds product codes which are related to this one by an upgrade code.
        /// </summary>
        /// <param name="upgradeCode">The upgrade code.</param>
        public IEnumerable<string> FindRelatedProducts(string upgradeCode)
        {
            // The upgrade code groups products from one family, so this can return several product
            // codes, or none.
            return Installer.EnumerateProducts(upgradeCode);
        }

        /// <summary>
        /// Returns the version of the product.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        public string GetVersion(string productCode)
        {
            return Installer.GetProductInfo(productCode, ProductProperty.VersionString);
        }

        /// <summary>
        /// Installs a package.
        /// </summary>
        /// <param name="path">The path to the package to install.</param>
        /// <param name="commandLine">Command line options.</param>
        public void Install(string path, string commandLine)
        {
            Installer.InstallProduct(path, commandLine);
        }

        /// <summary>
        /// Trys to install a package, catching any exit code received.
        /// </summary>
        /// <param name="path">The path to the installer package.</param>
        /// <param name="commandLine">Command line options.</param>
        /// <param name="exitCode">The exit code out parameter.</param>
        /// <returns></returns>
        public bool TryInstall(string path, string commandLine, out int exitCode)
        {
            bool result = true;
            // exitCode is 0 on success; on failure it holds the native installer error code.
            exitCode = 0;
            try
            {
                Installer.InstallProduct(path, commandLine);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                exitCode = ex.NativeErrorCode;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Checks that a product is installed.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        public bool IsProductInstalled(string productCode)
        {
            return Installer.IsProductInstalled(productCode);
        }

        /// <summary>
        /// Uninstalls a package.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <param name="commandLine">Command line options.</param>
        public void Uninstall(string productCode, string commandLine)
        {
            // Setting the state to Absent at maximum install level removes every feature of the
            // product, which is how an uninstall is done here.
            Installer.ConfigureProduct(productCode, InstallLevel.Maximum, InstallState.Absent, commandLine);
        }

        public void Configure(string productCode, MsiState newState)
        {
            Installer.ConfigureProduct(productCode, InstallLevel.Default, ToInstallState(newState), null);
        }

        public MsiState GetProductState(string productCode)
        {
            switch (Product.GetProductState(productCode))
            {
                case InstallState.Absent:
                    return MsiState.Absent;
                case InstallState.Advertised:
                    return MsiState.Advertised;
                case InstallState.Default:
                case InstallState.Local:
                case InstallState.Source:
                    return MsiState.Default;
                case InstallState.InvalidArgument:
                    return MsiState.Invalid;
                default:
                    return MsiState.Unknown;
            }
        }

        private static InstallState ToInstallState(MsiState state)
        {
            switch (state)
            {
                case MsiState.Absent:
                    return InstallState.Absent;
                case MsiState.Advertised:
                    return InstallState.Advertised;
                default:
                    return InstallState.Default;
            }
        }
    }
}
