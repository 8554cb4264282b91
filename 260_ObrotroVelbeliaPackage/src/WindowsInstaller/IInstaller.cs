using System.Collections.Generic;

namespace Obrotro.Velbelia.Package.WindowsInstaller
{
    /// <summary>
    /// An interface that provides access to MSI Installers.
    /// </summary>
    public interface IInstaller
    {
        /// <summary>
        /// Configures an instance of a product.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <param name="newState">The state to configure.</param>
        void Configure(string productCode, MsiState newState);

        /// <summary>
        /// Disables the verbose MSI log.
        /// </summary>
        void DisableLog();

        /// <summary>
        /// Starts recording the MSI log to the supplied location.
        /// </summary>
        /// <param name="filePath">The filepath to log to.</param>
        void EnableLog(string filePath);

        /// <summary>
        /// Finds product codes which are related to this one by an upgrade code.
        /// </summary>
        /// <param name="upgradeCode">The upgrade code.</param>
        IEnumerable<string> FindRelatedProducts(string upgradeCode);

        /// <summary>
        /// Gets the state of a product
        /// </summary>
        /// <param name="productCode">The product code to check.</param>
        MsiState GetProductState(string productCode);

        /// <summary>
        /// Returns the version of the product.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        string GetVersion(string productCode);

        /// <summary>
        /// Installs a package.
        /// </summary>
        /// <param name="path">The path to the package to install.</param>
        /// <param name="commandLine">Command line options.</param>
        void Install(string path, string commandLine);

        /// <summary>
        /// Trys to install a package, catching any exit code received.
        /// </summary>
        /// <param name="path">The path to the installer package.</param>
        /// <param name="commandLine">Command line options.</param>
        /// <param name="exitCode">The exit code out parameter.</param>
        /// <returns></returns>
        bool TryInstall(string path, string commandLine, out int exitCode);

        /// <summary>
        /// Checks that a product is installed.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        bool IsProductInstalled(string productCode);

        /// <summary>
        /// Uninstalls a package.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <param name="commandLine">Command line options.</param>
        void Uninstall(string productCode, string commandLine);
    }
}
