/*
 * Wraps one installed package as a selectable row in the uninstall wizard and mirrors its state
 * into bindable properties. Selecting a row enables the underlying package and deselecting
 * disables it, while the package's IsEnabled changes flow back into IsSelected. InstallState
 * changes set the status icon and text and drive Activate and Deactivate. A role row can hold
 * feature rows as children, and the parent keeps SelectedChildren in step with their IsSelected
 * values.
 */
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.DeliveryServices.Install.Tools.Resources.Images;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class UninstallPackageModel : DataModel
    {
        public UninstallPackageModel(IPackage data)
        {
            this.Data = data;
            this.DisplayText = data.DisplayName;
            this.Data.PropertyChanged += Data_PropertyChanged;
            
            // A role with no features is shown disabled with a note; any other package starts
            // enabled.
            if(!IsFullyIntegrated())
            {
                IsEnabled = false;
                Notes = VelbeliaResourceManager.GetString("PackageMustBeRemovedFromARP");
            }
            else
            {
                IsEnabled = true;
            }

            // Children must exist before IsSelected is assigned, because a changed IsSelected runs
            // OnIsSelected, which iterates Children.
            Children = new ObservableCollection<UninstallPackageModel>();
            SelectedChildren = new ObservableCollection<UninstallPackageModel>();
            StatusIcon = ImageId.None;
            StatusText = VelbeliaResourceManager.GetString("PackageWillBeUninstalled", data.DisplayName);
            IsExpanded = true;
            // Starts selected exactly when the package is enabled.
            IsSelected = data.IsEnabled;
        }

        /// <summary>
        /// Returns true for any package that is not a role; a role passes only if it has at least
        /// one feature.
        /// </summary>
        private bool IsFullyIntegrated()
        {
            var role = Data as IRole;

            if(role == null)
            {
                return true;
            }

            return role.Features.Count() > 0;
        }

        /// <summary>
        /// Both handled cases run through the model's Dispatcher: IsEnabled is copied into
        /// IsSelected, and InstallState goes to OnInstallStateChanged; other property names are
        /// ignored.
        /// </summary>
        void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case "IsEnabled":
                    Dispatcher.Invoke(() => { IsSelected = Data.IsEnabled; });
                    break;
                case "InstallState":
                    Dispatcher.Invoke(OnInstallStateChanged);
                    break;               
            }
        }

        /// <summary>
        /// Marks that this row has been activated at least once; nothing here sets Started back to
        /// false.
        /// </summary>
        override protected void OnActivated()
        {
            base.OnActivated();
            Started = true;
        }

        /// <summary>
        /// Installed resets the row to the plain pending status, Uninstalling activates it with a
        /// spinner, and Failed deactivates it with a failure icon; any state not listed leaves the
        /// row unchanged.
        /// </summary>
        private void OnInstallStateChanged()
        {
            switch(Data.InstallState)
            {
                case PackageState.Installed:
                    StatusIcon = ImageId.None;
                    StatusText = VelbeliaResourceManager.GetString("PackageWillBeUninstalled", Data.DisplayName);                    
                    break;

                case PackageState.Uninstalling:
                    this.Activate();
                    StatusIcon = ImageId.Spinner; 
                    StatusText = VelbeliaResourceManager.GetString("PackageUninstalling", Data.DisplayName);
                    break;

                case PackageState.Failed:
                    this.Deactivate();
                    StatusIcon = ImageId.Failure; 
                    StatusText = VelbeliaResourceManager.GetString("PackageFailed", Data.DisplayName);
                    break;

                // Activating first when inactive gives a package that never reported Uninstalling
                // the same activate-then-deactivate sequence as one that did.
                case PackageState.NotInstalled:
                    if (!this.IsActive)
                    {
                        this.Activate();
                    }
                    this.Deactivate();
                    StatusIcon = ImageId.Success; 
                    StatusText = VelbeliaResourceManager.GetString("PackageUninstalledSuccessfully", Data.DisplayName);
                    break;
            }
        }

        public IPackage Data
        {
            get { return Get<IPackage>(); }
            set { Set(value); }
        }

        public string DisplayText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string Notes
        {
            get { return Get<string>(); }
            set
            {
                // HasNotes is recomputed only when Set returns true; a null or empty note clears
                // it.
                if (Set(value))
                {
                    HasNotes = !string.IsNullOrEmpty(value);
                }
            }
        }

        public bool HasNotes
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool Started
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public ImageId StatusIcon
        {
            get { return Get<ImageId>(); }
            set { Set(value); }
        }

        public string StatusText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ObservableCollection<UninstallPackageModel> Children
        {
            get { return Get<ObservableCollection<UninstallPackageModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<UninstallPackageModel> SelectedChildren
        {
            get { return Get<ObservableCollection<UninstallPackageModel>>(); }
            set { Set(value); }
        }

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set
            {
                // Only a value that Set accepts as changed runs OnIsSelected, which calls Enable
                // or Disable on the package.
                if (Set(value))
                {
                    OnIsSelected(value);
                }
            }
        }

        public bool IsEnabled
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsExpanded
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Adds the child and keeps SelectedChildren matching the child's IsSelected: a selected
        /// child that is absent is added and any other case is removed. Toggling a child on and
        /// then off therefore adds it and then removes it.
        /// </summary>
        public void AddChild(UninstallPackageModel child)
        {
            Children.Add(child);
            if (child.IsSelected && !SelectedChildren.Contains(child))
            {
                SelectedChildren.Add(child);
            }
            child.PropertyChanged += (sender, e) =>
            {
                var package = (UninstallPackageModel)sender;
                if (e.PropertyName == "IsSelected")
                {
                    if (package.IsSelected && !SelectedChildren.Contains(package))
                    {
                        SelectedChildren.Add(package);
                    }
                    else
                    {
                        SelectedChildren.Remove(package);
                    }
                }
            };
        }

        /// <summary>
        /// Selecting the parent sets every child's IsEnabled to false, and deselecting sets it to
        /// true; for example, selecting a role with two feature rows leaves both feature rows
        /// disabled.
        /// </summary>
        protected virtual void OnIsSelected(bool selected)
        {
            var package = this.Data;

            if(selected)
            {                
                package.Enable();
            }
            else
            {         
                package.Disable();
            }

            foreach (var child in Children)
            {
                child.IsEnabled = !selected;
            }
        }
    }
}
