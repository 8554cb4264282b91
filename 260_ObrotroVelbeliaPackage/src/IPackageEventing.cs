using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Provides events which are raised when a package is installed or uninstalled. 
    /// </summary>
    public interface IPackageEventing
    {
        /// <summary>
        /// Raises the PackageFailed event.
        /// </summary>
        /// <param name="package">The package which is failed.</param>
        /// <param name="message">The reason why it failed.</param>
        /// <param name="args">Additional message arguments.</param>
        void OnPackageFailed(IPackage package, string message, params object[] args);
        
        /// <summary>
        /// Raises the PackageInstalling event.
        /// </summary>
        /// <param name="package">The package which will be installed.</param>
        /// <param name="message">The information about the package.</param>
        /// <param name="args">Additional message arguments.</param>
        void OnPackageInstalling(IPackage package, string message, params object[] args);
        
        /// <summary>
        /// Raises the PackageInstalled event.
        /// </summary>
        /// <param name="package">The package which has been installed.</param>
        /// <param name="message">The information about the package.</param>
        /// <param name="args">Additional message arguments.</param>
        void OnPackageInstalled(IPackage package, string message, params object[] args);
        
        /// <summary>
        /// Raises the PackageSkipped event.
        /// </summary>
        /// <param name="package">The package which has been skipped.</param>
        /// <param name="message">The information about the package.</param>
        /// <param name="args">Additional message arguments.</param>
        void OnPackageSkipped(IPackage package, string message, params object[] args);
        
        /// <summary>
        /// Raises the PackageUninstalling event.
        /// </summary>
        /// <param name="package">The package which will be uninstalled.</param>
        /// <param name="message">The information about the package.</param>
        /// <param name="args">Additional message arguments.</param>
        void OnPackageUninstalling(IPackage package, string message, params object[] args);
        
        /// <summary>
        /// Raises the PackageUninstalled event.
        /// </summary>
        /// <param name="package">The package which has been uninstalled.</param>
        /// <param name="message">The information about the package.</param>
        /// <param name="args">Additional message arguments.</param>
        void OnPackageUninstalled(IPackage package, string message, params object[] args);
    }
}
