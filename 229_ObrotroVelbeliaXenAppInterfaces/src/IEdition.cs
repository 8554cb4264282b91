/*
 * Describes an edition as a package that raises property-change notifications and exposes its role
 * groups.
 */
using Obrotro.Velbelia.Common;
using System.Collections.Generic;

namespace Obrotro.Velbelia.XenApp.Interfaces
{
    public interface IEdition : IPackage, System.ComponentModel.INotifyPropertyChanged
    {
        IEnumerable<IRoleGroup> RoleGroups { get; }
    }
}
