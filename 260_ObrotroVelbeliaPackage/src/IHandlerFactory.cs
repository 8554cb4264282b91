using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Defines a mechanism for creating <see cref="IPackageHandler" />s.
    /// </summary>
    public interface IHandlerFactory
    {
        /// <summary>
        /// Creates a handler for a specific package.
        /// </summary>
        /// <param name="pk">The package.</param>
        /// <returns></returns>
        IPackageHandler CreateHandler(IPackage pk);
    }
}
