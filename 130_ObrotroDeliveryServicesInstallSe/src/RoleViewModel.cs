using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    /// <summary>
    /// Screen row for one role: its features, and the prerequisites it lists that are not
    /// installed (kept up to date as their install state changes).
    /// </summary>
    public class RoleViewModel : InstallableItemViewModel
    {
        public RoleViewModel(IRole role, IInstallModel model)
            : base(role)
        {
            Features = new ObservableCollection<FeatureViewModel>(role.Features.Select(feature => new FeatureViewModel(feature)));
            MissingPrerequisites = new ObservableCollection<PrerequisiteViewModel>();

            foreach (IPrerequisite prerequisite in role.Prerequisites)
            {
                prerequisite.WhenNotInstalled(package =>
                {
                    if (!MissingPrerequisites.Any(prerequisiteVM => prerequisiteVM.Item == package))
                    {
                        MissingPrerequisites.Add(new PrerequisiteViewModel((IPrerequisite)package, model));
                    }
                });
                prerequisite.WhenInstalled(package =>
                {
                    foreach (PrerequisiteViewModel prerequisiteVM in MissingPrerequisites.Where(prerequisiteVM => prerequisiteVM.Item == package).ToList())
                    {
                        MissingPrerequisites.Remove(prerequisiteVM);
                    }
                });
            }
        }

        public ObservableCollection<FeatureViewModel> Features { get; private set; }

        public IEnumerable<FeatureViewModel> SelectedFeatures
        {
            get { return Features.Where(feature => feature.IsSelected); }
        }

        public ObservableCollection<PrerequisiteViewModel> MissingPrerequisites { get; private set; }

        /// <summary>
        /// A role whose features this setup installs; one without features is installed apart.
        /// </summary>
        public bool IsFullyIntegrated
        {
            get { return Features.Count > 0; }
        }
    }
}
