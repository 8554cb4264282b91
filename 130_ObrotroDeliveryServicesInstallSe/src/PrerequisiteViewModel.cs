/*
 * Presents one prerequisite in the setup UI together with the enabled packages that need it. The
 * constructor goes role by role, finds the features or roles that require the prerequisite, and
 * watches each of them. Every IsEnabled change on a watched package updates the enabled subset and
 * rebuilds the DependentsList text, which raises its own change notification. The prerequisite's
 * required action becomes both a display string and a priority.
 */
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.DeliveryServices.Install.Tools.Resources.Images;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class PrerequisiteViewModel : InstallableItemViewModel
    {
        /// <summary>
        /// Formatted text for the dependents; it is assigned only through DependentsList so that
        /// change notification fires.
        /// </summary>
        private string _dependentsList;
        /// <summary>
        /// Every watched package, enabled or not; it keeps a package from being watched, and
        /// subscribed to, twice.
        /// </summary>
        private List<IPackage> _dependents = new List<IPackage>();
        /// <summary>
        /// The watched packages that are enabled right now, in the order they became enabled; their
        /// display names make up the shown list.
        /// </summary>
        private List<IPackage> _selectedDependents = new List<IPackage>();

        public PrerequisiteViewModel(IPrerequisite prerequisite, IInstallModel model)
            : base(prerequisite)
        {
            foreach (var role in model.Roles)
            {
                bool hasRequestedFeature = false;
                foreach (var feature in role.Features)
                {
                    if (feature.Requires.Contains(prerequisite))
                    {
                        this.WatchItem(feature);
                        hasRequestedFeature = true;
                    }
                }

                // A role is listed only when it requires the prerequisite itself and none of its
                // features do, so a role and its own feature never both appear.
                if (role.Requires.Contains(prerequisite) && !hasRequestedFeature)
                {
                    this.WatchItem(role);
                }
            }

            this.UpdateDependentsList();
            PrerequisiteType = prerequisite.RequiredAction.ToString();
            SetPriority();
        }

        private void SetPriority()
        {
            // Any other required action leaves Priority at its default, High, which is the enum's
            // first member.
            switch (((IPrerequisite)Item).RequiredAction)
            {
                case Obrotro.Velbelia.Common.PrerequisiteType.NeedManualIntervention:
                    Priority = PrerequisitePriority.High;
                    break;
                case Obrotro.Velbelia.Common.PrerequisiteType.RebootRequired:
                    Priority = PrerequisitePriority.Medium;
                    break;
                case Obrotro.Velbelia.Common.PrerequisiteType.RunScriptRequired:
                    Priority = PrerequisitePriority.Low;
                    break;
                default:
                    break;
            }
        }

        private void WatchItem(IPackage item)
        {
            if (this._dependents.Contains(item) == false)
            {
                this._dependents.Add(item);
                this.CheckItemState(item);

                // The handler stays attached for the life of the package; only IsEnabled changes
                // cause a recheck and a rebuilt text.
                item.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "IsEnabled")
                    {
                        var senderPackage = sender as IPackage;

                        if (senderPackage != null)
                        {
                            this.CheckItemState(item);
                            this.UpdateDependentsList();
                        }
                    }
                };
            }
        }

        public string DependentsList
        {
            get { return _dependentsList; }
            set
            {
                _dependentsList = value;
                this.SendPropertyChanged("DependentsList");
            }
        }

        public string PrerequisiteType { get; private set; }

        public PrerequisitePriority Priority { get; set; }

        /// <summary>
        /// Adds an enabled package once and removes a disabled one; removing a package that is
        /// absent does nothing.
        /// </summary>
        private void CheckItemState(IPackage role)
        {
            if (role.IsEnabled && _selectedDependents.Contains(role) == false)
            {
                _selectedDependents.Add(role);
            }
            else if (role.IsEnabled == false)
            {
                _selectedDependents.Remove(role);
            }
        }

        private void UpdateDependentsList()
        {
            this.DependentsList = VelbeliaResourceManager.GetString("RequiredByDependents", DependentsToString());
        }

        /// <summary>
        /// Joins display names with commas: enabled features A and B give "A, B", and no enabled
        /// dependents give an empty string.
        /// </summary>
        private string DependentsToString()
        {
            var dependents = _selectedDependents.Select(role => role.DisplayName).ToArray();
            return string.Join(", ", dependents);
        }
    }
}
