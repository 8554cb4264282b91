/*
 * Extends the package provider contract with a lookup that returns role groups for an edition
 * name.
 */
using Obrotro.Velbelia.Common;
using System;
using System.Collections.Generic;

namespace Obrotro.Velbelia.XenApp.Interfaces
{
    public interface IRoleProvider:IPackageProvider
    {
       IEnumerable<IRoleGroup> GetRoleGroups(String editionName);
    }
}
