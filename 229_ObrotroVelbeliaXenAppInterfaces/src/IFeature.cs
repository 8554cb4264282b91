using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.XenApp.Interfaces
{
    /// <summary>
    /// A feature that a role installs.
    /// </summary>
    public interface IFeature : IPackage, System.ComponentModel.INotifyPropertyChanged
    {
    }
}
