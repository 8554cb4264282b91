/*
 * Wraps one IPrerequisite for display, mirroring its state into bindable icon, selection, missing
 * and activity properties. The constructor subscribes a stored handler to the prerequisite's
 * PropertyChanged, and changes are moved onto the dispatcher thread. InstallState or IsEnabled
 * changes rerun UpdateState and then update the HasBeenAttempted flag, which stays on once set.
 * Selection here is display only and is not passed back to the prerequisite.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.UserInterface.Wpf.Resources;
using Obrotro.Windows.Input;

namespace Obrotro.Velbelia.UserInterface.Wpf
{
    /// <summary>
    /// The Prerequisite Model is a wrapper around the IPrerequisite.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "EXPERIENCE: Created by XAML")]
    public class PrerequisiteModel : ViewModelBase
    {
        //this method is used to handle Thread access error while the methods are being invoked from the data model
        private PropertyChangedEventHandler DataChangedHandler;
        /// <summary>
        /// From another thread, the stored DataChangedHandler is invoked on the dispatcher with
        /// sender and event args packed as the argument array. This pass then returns, so the
        /// update runs only on the dispatcher thread.
        /// </summary>
        private void DataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DataChangedHandler, new [] {sender, e});
                return;
            }

            // The sender is taken to be the prerequisite, and the cast throws if some other object
            // raises the event.
            IPrerequisite prerequisite = (IPrerequisite) sender;

            switch (e.PropertyName)
            {
                case "InstallState":
                case "IsEnabled":
                    UpdateState();
                    // Computed after UpdateState so that IsActive is current. Once true it stays
                    // true; otherwise it turns on when the state has moved since _oldState to a
                    // final one, for example InstallPending to InstallationFailed.
                    HasBeenAttempted = HasBeenAttempted
                                       || IsActive
                                       || (_oldState != prerequisite.InstallState && StateIsFinal(prerequisite.InstallState));
                    _oldState = prerequisite.InstallState;
                    break;
            }
        }
        //_oldState contains the current InstallState of Model, to track the installation/uninstallation state
        private PackageState _oldState;

        public PrerequisiteModel(IPrerequisite prerequisite)
        {
            // One delegate instance is kept, so the subscription and the dispatcher re-invoke use
            // the same handler.
            DataChangedHandler = DataModel_PropertyChanged;
            Data = prerequisite;
            // The subscription is made here only; assigning Data later does not move it.
            Data.PropertyChanged += DataChangedHandler;
            // _oldState starts at the current state, and HasBeenAttempted is not computed until
            // the first change event, so it begins false.
            _oldState = Data.InstallState;
            TypeIcon = GetTypeIcon(Data.RequiredAction);
            Icon = ImageId.Info;
            UpdateState();
        }

        /// <summary>
        /// Reboot gets Warning; every other requirement, including any type not named, gets Info2.
        /// </summary>
        private static ImageId GetTypeIcon(PrerequisiteType prerequisiteType)
        {
            switch (prerequisiteType)
            {
                case PrerequisiteType.UpdateRequired:
                    return ImageId.Info2;
                case PrerequisiteType.EjectMediaDevice:
                    return ImageId.Info2;
                case PrerequisiteType.Reboot:
                    return ImageId.Warning;
                default:
                    return ImageId.Info2;
            }
        }
        

        private void UpdateState()
        {
            SetIcon();
            IsSelected = Data.IsEnabled;
            // Missing means selected but not yet InstallSuccess. An enabled prerequisite in
            // NotInstalled or InstallationFailed counts as missing; a disabled one never does.
            IsMissing = Data.IsEnabled && Data.InstallState != PackageState.InstallSuccess;
            IsActive = PackageState.InstallPending == Data.InstallState || PackageState.UninstallPending == Data.InstallState;
        }

        /// <summary>
        /// InstallPending and UninstallPending are absent, so a move into them never counts as
        /// final.
        /// </summary>
        private static bool StateIsFinal(PackageState packageState)
        {
            return packageState == PackageState.InstallSuccess
                   || PackageState.InstallationFailed == packageState
                   || packageState == PackageState.NotInstalled
                   || PackageState.AlreadyInstalled == packageState
                   || PackageState.UpdateAvailable == packageState
                   || PackageState.NotRequired == packageState;
        }

        private void SetIcon()
        {
            Icon = PackageStateToImageId(Data.InstallState);
        }

        public IPrerequisite Data
        {
            get { return Get<IPrerequisite>(); }
            set { Set(value); }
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

        public bool IsMissing
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsFirst
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public ImageId Icon
        {
            get { return Get<ImageId>(); }
            set { Set(value); }
        }

        public ImageId TypeIcon
        {
            get { return Get<ImageId>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Same mapping as for packages; states not named fall back to Info.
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
