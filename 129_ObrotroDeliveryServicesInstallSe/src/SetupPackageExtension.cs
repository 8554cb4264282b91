using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Package;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    /// <summary>
    /// The server setup's package extension: the engine's packages, plus the editions, role groups,
    /// roles and features of the install configuration, which it provides as the role provider.
    /// </summary>
    [ExtensionInfo(ExtensionType.Package)]
    public class SetupPackageExtension : PackageExtension, IRoleProvider
    {
        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs)
        {
            if (eventName == "provide_pkg_types")
            {
                eventArgs["//x:Edition"] = typeof(Edition);
                eventArgs["//x:RoleGroup"] = typeof(RoleGroup);
                eventArgs["//x:Role"] = typeof(Role);
                eventArgs["//x:Feature"] = typeof(Feature);
            }
            base.HandleEvent(eventName, eventArgs);
        }

        public IEnumerable<IRoleGroup> GetRoleGroups(String editionName)
        {
            return GetPackagesWhere(p => p is IEdition && p.Id.Equals(editionName, StringComparison.OrdinalIgnoreCase))
                .Cast<IEdition>()
                .SelectMany(edition => edition.RoleGroups);
        }
    }
}
