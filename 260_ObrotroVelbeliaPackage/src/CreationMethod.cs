using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Creates a new instance of an <see cref="IPackage" />.
    /// </summary>
    /// <param name="node">The xml node containing the configuration.</param>
    /// <param name="engine">The <see cref="IVelbeliaEngine" /> which owns this Package Model.</param>
    /// <returns>The new <see cref="IPackage" /> instance.</returns>
    public delegate IPackage CreationMethod(XPathNavigator node, IVelbeliaEngine engine);
}
