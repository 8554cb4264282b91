/*
 * Describes a role group as a package that raises property-change notifications and exposes its
 * roles.
 */
using Obrotro.Velbelia.Common;
using System.Collections.Generic;

namespace Obrotro.Velbelia.XenApp.Interfaces
{
    public interface IRoleGroup : IPackage,System.ComponentModel.INotifyPropertyChanged
    {
        IEnumerable<IRole> Roles { get;}
        
    }
}
