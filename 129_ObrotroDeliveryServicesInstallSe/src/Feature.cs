using System.Xml.XPath;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Package;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    /// <summary>
    /// A &lt;Feature&gt; of a role: a package group of the packages that install it.
    /// </summary>
    public class Feature : PackageGroup, IFeature
    {
        public Feature(IVelbeliaEngine engine, XPathNavigator node, CreationMethod create)
            : base(engine, node, create)
        {
        }
    }
}
