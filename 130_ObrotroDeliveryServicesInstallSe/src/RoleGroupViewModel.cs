/*
 * Wraps a role group as an installable item holding a bindable collection of role view models; it
 * starts with an empty collection and expanded.
 */
using Obrotro.Velbelia.XenApp.Interfaces;
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class RoleGroupViewModel : InstallableItemViewModel
    {
        public RoleGroupViewModel(IRoleGroup roleGroup)
            : base(roleGroup)
        {
            Roles = new ObservableCollection<RoleViewModel>();
            IsExpanded = true;
        }

        public ObservableCollection<RoleViewModel> Roles { get; set; }
    }
}
