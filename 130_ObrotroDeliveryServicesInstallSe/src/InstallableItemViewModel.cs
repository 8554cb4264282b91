/*
 * Mirrors one package's state as bindable properties of a screen row, and the link runs both ways.
 * The constructor subscribes to the package's notifications, which push changes into IsSelected,
 * IsInstalled and the row's activation. The IsSelected setter pushes a change made on screen back
 * to the package.
 */
using Obrotro.Velbelia.Common;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    /// <summary>
    /// Screen row for one package: selected while the package is enabled (selecting it enables the
    /// package), installed while its state is Installed, and active while it is being installed or
    /// uninstalled.
    /// </summary>
    public class InstallableItemViewModel : DataModel
    {
        public InstallableItemViewModel(IPackage item)
        {
            Item = item;
            DisplayName = item.DisplayName;

            // These callbacks set IsSelected. Its setter calls Enable or Disable only when
            // Item.IsEnabled differs from the new value, so a notification that follows a change
            // to the package does not call back into it.
            item.WhenEnabled(package => IsSelected = true);
            item.WhenDisabled(package => IsSelected = false);
            item.WhenInstalled(package => IsInstalled = true);
            item.WhenNotInstalled(package => IsInstalled = false);
            item.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "InstallState")
                {
                    // PropertyChanged may come from another thread. SafeInvoke runs the handler at
                    // once on the dispatcher's thread, marshals it there otherwise, and drops it
                    // once shutdown has started.
                    Dispatcher.SafeInvoke(OnInstallStateChanged);
                }
            };
        }

        private void OnInstallStateChanged()
        {
            // Installing and Uninstalling mark the row active. Every other state, Installed
            // included, clears it.
            switch (Item.InstallState)
            {
                case PackageState.Installing:
                case PackageState.Uninstalling:
                    Activate();
                    break;
                default:
                    Deactivate();
                    break;
            }
        }

        public IPackage Item { get; private set; }

        public string DisplayName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set
            {
                // The package is changed only when Set reports a change and the package's enabled
                // state does not already match.
                if (Set(value) && Item.IsEnabled != value)
                {
                    if (value)
                    {
                        Item.Enable();
                    }
                    else
                    {
                        Item.Disable();
                    }
                }
            }
        }

        /// <summary>
        /// Whether the user may change the selection.
        /// </summary>
        public bool IsModifiable
        {
            // A checked row asks whether the package can be disabled, an unchecked one whether it
            // can be enabled. The answer is worked out again on each read.
            get { return IsSelected ? Item.CanDisable() : Item.CanEnable(); }
        }

        public bool IsInstalled
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsExpanded
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }
    }
}
