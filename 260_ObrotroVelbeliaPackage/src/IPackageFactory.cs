using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// This interface allows new types of packages to be created by
    /// VELBELIA.
    /// </summary>
    public interface IPackageFactory
    {
        /// <summary>
        /// Creates the <see cref="IPackage" /> identified by the xml node.
        /// </summary>
        /// <param name="node">The xml node identifying the package to create.</param>
        /// <returns>The created <see cref="IPackage" />.</returns>
        IPackage CreatePackage(XPathNavigator node);

        /// <summary>
        /// Creates all packages known by the instance.
        /// </summary>
        void CreateAllPackages();
        
        /// <summary>
        /// Determines if the model with the specified identifier exists.
        /// </summary>
        /// <param name="id">The identifier.</param>
        bool Exists(string id);

        /// <summary>
        /// Gets the model with the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>The <see cref="IPackage" /> that has been retreived.</returns>
        IPackage GetPackage(string id);

        /// <summary>
        /// Gets all packages that matches the criteria.
        /// </summary>
        /// <param name="matches">The matching predicate.</param>
        IEnumerable<IPackage> GetPackageWhere(Predicate<IPackage> matches);

        /// <summary>
        /// Registers an xpath expression with a particular type.
        /// </summary>
        /// <param name="xpathExp">The xpath expression.</param>
        /// <param name="type">The type.</param>
        void Register(string xpathExp, Type type);
    }
}
