/*
 * Holds what setup screens bind to: the chosen edition, the install mode, and observable lists of
 * editions, role groups and roles, with property-change notification, plus Refresh, SelectEdition
 * and Cancel operations.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    public interface IInstallModel : INotifyPropertyChanged
    {
        IEdition CurrentEdition { get; set; }
        InstallMode Mode { get; set; }
        ObservableCollection<IEdition> Editions { get; set; }
        ObservableCollection<IRoleGroup> RoleGroups { get; set; }
        ObservableCollection<IRole> Roles { get; set; }
        void Refresh();
        void SelectEdition(IEdition edition);
        void Cancel();
    }
}
