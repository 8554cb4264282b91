using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Package;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    /// <summary>
    /// An &lt;Edition&gt; of the install configuration: a package group whose role groups make up
    /// the edition.
    /// </summary>
    public class Edition : PackageGroup, IEdition
    {
        static Edition()
        {
            KnownElements.Add("Edition");
        }

        public Edition(IVelbeliaEngine engine, XPathNavigator node, CreationMethod create)
            : base(engine, node, create)
        {
        }

        public IEnumerable<IRoleGroup> RoleGroups
        {
            get { return SubPackages.OfType<IRoleGroup>(); }
        }
    }
}
