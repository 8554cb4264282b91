using System.Xml.XPath;
using Obrotro.Velbelia.Common;
using System.Collections.ObjectModel;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Represents a group of <see cref="IPackage" />.
    /// </summary>
    public interface IPackageGroup : IPackage
    {
        /// <summary>
        /// Gets a collection of sub packages.
        /// </summary>
        Collection<IPackage> SubPackages { get; }

        /// <summary>
        /// Gets a collection of required sub packages.
        /// </summary>
        Collection<IPackage> RequiredSubPackages { get; }

        /// <summary>
        /// Gets a collection of default sub packages.
        /// </summary>
        Collection<IPackage> DefaultSubPackages { get; }

        /// <summary>
        /// Gets a collection of optional sub packages.
        /// </summary>
        Collection<IPackage> OptionalSubPackages { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is a strict collection.
        /// </summary>
        bool IsStrict { get; }
    }
}
