/*
 * Wraps one IPackage for the selection list, copying its state into bindable properties and
 * sending the user's choices back to it. Changes from the package arrive through
 * OnDataPropertyChanged and are moved onto the dispatcher thread. For InstallState or IsEnabled
 * they rerun UpdateFromDataModel, which recomputes the icon, selection, enablement, activity and
 * HasBeenAttempted. The _updatingFromDataModel flag stops that refresh from feeding IsSelected
 * back into Enable or Disable. A user toggle through SelectCommand does call them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using System.Windows.Threading;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.UserInterface.Wpf.Resources;
using Obrotro.Windows.Input;

namespace Obrotro.Velbelia.UserInterface.Wpf
{
    /// <summary>
    /// Package Model is a wrapper around IPackage.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "EXPERIENCE: Created by XAML")]
    public class PackageModel : ViewModelBase
    {
        //this method is used to handle Thread access error while the methods are being invoked from the data model
        private void OnDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Package events may come from another thread. In that case the call is re-sent
            // through Dispatch with the same sender and arguments and this pass returns, so the
            // refresh below runs only where the dispatcher grants access.
            if (!Dispatcher.CheckAccess())
            {
                Dispatch(new Action<object, PropertyChangedEventArgs>(OnDataPropertyChanged), sender, e);
                return;

            }
            // Only these two property names trigger a refresh; any other change is ignored.
            switch (e.PropertyName)
            {
                case "InstallState":
                case "IsEnabled":
                    UpdateFromDataModel();
                    break;
            }
        }

        /// <summary>
        /// True only while UpdateFromDataModel runs. The IsSelected setter checks it to tell a
        /// mirrored value from a user choice.
        /// </summary>
        private bool _updatingFromDataModel;

        //_oldState contains the current InstallState of Model, to track the installation/uninstallation state
        private PackageState _oldState;

        public PackageModel(IPackage package)
        {
            // Data is set first, so its setter subscribes to the package before anything reads
            // from it.
            Data = package;
            // The command toggles IsSelected and can run only while IsEnabled is true.
            SelectCommand = new RelayCommand(o => ToggleSelection(),o => IsEnabled);
            HasHelpText = !string.IsNullOrEmpty(Data.HelpText);
            // _oldState is taken before the first refresh, so the starting state is not counted as
            // a transition. HasBeenAttempted therefore begins true only when the package is
            // already pending.
            _oldState = Data.InstallState;
            UpdateFromDataModel();
        }

        private void UpdateFromDataModel()
        {
            _updatingFromDataModel = true;
            SetIcon();
            IsSelected = Data.IsEnabled;
            // Enabled when the package can leave its current selection: a selected package that
            // CanDisable, or an unselected one that CanEnable.
            IsEnabled = (Data.IsEnabled && Data.CanDisable()) || (!Data.IsEnabled && Data.CanEnable());
            // IsActive is set before UpdateHasBeenAttempted, which reads it.
            IsActive = PackageState.InstallPending == Data.InstallState || PackageState.UninstallPending == Data.InstallState;
            UpdateHasBeenAttempted();
            _updatingFromDataModel = false;
        }

        private void UpdateHasBeenAttempted()
        {
            // Once true, this flag stays true. It turns on while the package is pending, or when
            // InstallState has changed since the last refresh and the new state is final. For
            // example, InstallPending to InstallSuccess sets it. An IsEnabled-only change with
            // NotInstalled unchanged does not.
            HasBeenAttempted = HasBeenAttempted
                               || IsActive
                               || (_oldState != Data.InstallState && StateIsFinal(Data.InstallState));
            // Records the state so the next refresh compares against it.
            _oldState = Data.InstallState;
        }

        /// <summary>
        /// InstallPending and UninstallPending are absent, so a move into them never counts as
        /// final.
        /// </summary>
        private static bool StateIsFinal(PackageState packageState)
        {
            return PackageState.InstallSuccess == packageState
                   || PackageState.InstallationFailed == packageState
                   || PackageState.NotInstalled == packageState
                   || PackageState.AlreadyInstalled == packageState
                   || PackageState.UpdateAvailable == packageState
                   || PackageState.NotRequired == packageState;
        }

        private void SetIcon()
        {
            Icon = PackageStateToImageId(Data.InstallState);
        }

        private void ToggleSelection()
        {
            IsSelected = !IsSelected;
        }

        public IPackage Data
        {
            get { return Get<IPackage>(); }
            set
            {
                IPackage oldData = Get<IPackage>();
                // Set doubles as a change test. The handler moves from the old package to the new
                // one only when the stored package actually changes, so assigning the same package
                // again adds no second subscription.
                if (Set(value))
                {
                    if (oldData != null) oldData.PropertyChanged -= OnDataPropertyChanged;
                    if (value != null) value.PropertyChanged += OnDataPropertyChanged;
                }
            }
        }

        public bool IsActive
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool HasBeenAttempted
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool HasHelpText
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set
            {
                // Only a real change made outside a data refresh is sent to the package, as Enable
                // for true and Disable for false. A refused change is only logged, and IsSelected
                // keeps the new value here.
                if (Set(value) && !_updatingFromDataModel)
                {
                    VelbeliaLog.Instance.Write(LogCategory.Status, Data.Id + ": user requesting state = " + value);
                    bool stateUpdated = value ? Data.Enable() : Data.Disable();
                    if (!stateUpdated)
                    {
                        VelbeliaLog.Instance.Write(LogCategory.Status, Data.Id + ": user selection failed.");
                    }
                }
            }
        }

        public bool IsEnabled
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsFirst
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public ICommand SelectCommand
        {
            get { return Get<ICommand>(); }
            set { Set(value); }
        }

        public ImageId Icon
        {
            get { return Get<ImageId>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Skipped outcomes map to Alert and pending states to Refresh; any state not named falls
        /// back to Info.
        /// </summary>
        private static ImageId PackageStateToImageId(PackageState packageState)
        {
            switch (packageState)
            {
                case PackageState.UpdateAvailable:
                case PackageState.AlreadyInstalled:
                case PackageState.NotRequired:
                    return ImageId.Alert;

                case PackageState.InstallPending:
                case PackageState.UninstallPending:
                    return ImageId.Refresh;

                case PackageState.NotInstalled:
                    return ImageId.Info;
                case PackageState.InstallSuccess:
                    return ImageId.OK;
                case PackageState.InstallationFailed:
                    return ImageId.Error;
                default:
                    return ImageId.Info;
            }
        }
    }
}
