/*
 * Models a role group element of the install configuration as a package group and hands out only
 * those of its sub-packages that are roles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Package;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    /// <summary>
    /// A &lt;RoleGroup&gt; of the install configuration: a package group of roles.
    /// </summary>
    public class RoleGroup : PackageGroup, IRoleGroup
    {
        static RoleGroup()
        {
            // The static constructor runs once, before the type is first used, so the element name
            // is added to the base class's KnownElements a single time.
            KnownElements.Add("RoleGroup");
        }

        public RoleGroup(IVelbeliaEngine engine, XPathNavigator node, CreationMethod create)
            : base(engine, node, create)
        {
        }

        public IEnumerable<IRole> Roles
        {
            // OfType is deferred: sub-packages that are not roles are skipped, and SubPackages is
            // read again on each enumeration.
            get { return SubPackages.OfType<IRole>(); }
        }
    }
}
