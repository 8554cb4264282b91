/*
 * Turns one IPackage into a progress-list row with an icon, an active flag and a localized status
 * line. It subscribes to the package's PropertyChanged, moves calls onto the dispatcher thread and
 * refreshes on InstallState changes. The status line depends on the InstallModel's Mode as well as
 * on the state, so the same NotInstalled state reads as uninstalled during an uninstall.
 */
using System;
using System.Windows;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.UserInterface.Wpf.Resources;

namespace Obrotro.Velbelia.UserInterface.Wpf
{
    public class ProgressItemModel : ViewModelBase
    {
        //this method is used to handle Thread access error while the methods are being invoked from the data model
        private void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Calls from other threads are re-invoked synchronously on the dispatcher with the
                // same arguments, and this pass then returns.
                Dispatcher.Invoke(new Action<object, System.ComponentModel.PropertyChangedEventArgs>(Data_PropertyChanged),
                                  new object[] { sender, e });
                return;
            }

            // Only InstallState matters here; IsEnabled and other changes leave the row as it is.
            switch (e.PropertyName)
            {
                case "InstallState":
                    UpdateFromDataModel();
                    break;
            }
        }

        public ProgressItemModel(IPackage data, InstallModel installModel)
        {
            Data = data;
            Data.PropertyChanged += Data_PropertyChanged;
            // InstallVM is set before the first refresh because SetStatusText does nothing while
            // it is null. In the other order, StatusText would stay unset until the next
            // InstallState change.
            InstallVM = installModel;
            UpdateFromDataModel();
        }

        private void UpdateFromDataModel()
        {
            Icon = PackageStateToImageId(Data.InstallState);
            SetStatusText();
            IsActive = PackageState.InstallPending == Data.InstallState || PackageState.UninstallPending == Data.InstallState;
        }

        private void SetStatusText()
        {
            // Without a mode or a package there is no status to build, so the previous StatusText
            // is kept.
            if (InstallVM == null || Data == null)
                return;
           StatusText = PackageStateToStatusText(Data.InstallState,InstallVM.Mode, Data.DisplayName);
        }

        public IPackage Data
        {
            get { return Get<IPackage>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Plain property without change notification, so replacing it does not refresh StatusText
        /// until the next InstallState change.
        /// </summary>
        public InstallModel InstallVM { get; set; }

        public ImageId Icon
        {
            get { return Get<ImageId>(); }
            set { Set(value); }
        }

        public bool IsActive
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string StatusText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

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

        /// <summary>
        /// Each text receives the package display name as an argument. Already installed,
        /// update-available and not-required packages all read as skipped.
        /// </summary>
        private static string PackageStateToStatusText(PackageState packageState, CommitMode mode, string packageName)
        {
            switch (packageState)
            {
                case PackageState.UpdateAvailable:
                case PackageState.AlreadyInstalled:
                case PackageState.NotRequired:
                    return VelbeliaResourceManager.GetString("PackageStatus.Skipped", packageName);

                case PackageState.InstallPending:
                    return VelbeliaResourceManager.GetString("PackageStatus.Installing", packageName);
                case PackageState.UninstallPending:
                    return VelbeliaResourceManager.GetString("PackageStatus.Uninstalling", packageName);

                case PackageState.NotInstalled:
                    // if we're in uninstall mode, this package is good as uninstalled
                    if (mode == CommitMode.Uninstall)
                        return VelbeliaResourceManager.GetString("PackageStatus.Uninstalled", packageName);
                    else
                        return VelbeliaResourceManager.GetString("PackageStatus.NotInstalled", packageName);
                case PackageState.InstallSuccess:
                    return VelbeliaResourceManager.GetString("PackageStatus.Installed", packageName);
                case PackageState.InstallationFailed:
                    return VelbeliaResourceManager.GetString("PackageStatus.Failed", packageName);
                // Any state not named reads as not installed.
                default:
                    return VelbeliaResourceManager.GetString("PackageStatus.NotInstalled", packageName);
            }
        }
    }
}
