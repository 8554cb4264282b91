using System.Linq;

namespace Obrotro.Velbelia.Package.WindowsInstaller
{
    /// <summary>
    /// An interface that provides access to MSI Installers.
    /// </summary>
    public interface IDatabase
    {
        /// <summary>
        /// Returns the value of a property from an MSI database.
        /// </summary>
        /// <param name="packagePath">The MSI package to parse.</param>
        /// <param name="propertyName">The name of the MSI property return.</param>
        /// <returns>The value of the property.</returns>
        string GetProperty(string packagePath, string propertyName);
    }
}
