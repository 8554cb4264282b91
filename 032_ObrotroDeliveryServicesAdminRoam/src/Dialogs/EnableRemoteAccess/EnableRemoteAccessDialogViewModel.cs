/*
 * Wraps a RemoteAccessViewModel as a dialog that edits a store's remote access settings. Its title
 * and description come from resources. Validation copies the inner model's state. Saving pushes
 * the inner model's choices to the store and its account through the inner model's RoamingBL.
 */
using System.Windows.Threading;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Roaming.Common.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Dialogs.EnableRemoteAccess
{
    public class EnableRemoteAccessDialogViewModel : RoamingViewModelBase
    {
        private Dispatcher dispatcher;
        public EnableRemoteAccessDialogViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            Logger.TraceInfo("EnableRemoteAccessDialogViewModel ctor");
            Title = Resources.RemoteAccess_EnableRemoteAccess;
            Description = Resources.EnableRemoteAccessDialogViewModel_SelectMultipleGateways;
            RemoteAccessViewModel = new RemoteAccessViewModel();
        }

        public Dispatcher Dispatcher
        {
            get
            {
                return dispatcher;
            }

            set
            {
                dispatcher = value;
                // The dispatcher is forwarded so the inner model uses the same dispatcher as the
                // dialog.
                RemoteAccessViewModel.Dispatcher = value;
            }
        }

        public RemoteAccessViewModel RemoteAccessViewModel { get; private set; }

        protected override void ValidateInternal()
        {
            // No checks of its own; the dialog is exactly as valid as the inner model.
            IsValid = RemoteAccessViewModel.IsValid;
            InvalidReason = RemoteAccessViewModel.InvalidReason;
        }

        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("[EnableRemoteAccessViewModel.Save] Updating store gateways and beacons");
            // The store is updated first, then the account's remote access type is written against
            // the service ref of the store's IIS site. Only when ShouldDisplayWarning is true is
            // AGPassthrough ensured on the authentication site.
            RemoteAccessViewModel.UpdateStore();
            RemoteAccessViewModel.RoamingBL.SetAccountRemoteAccessType(RemoteAccessViewModel.StoreSiteSummary.IISSiteDetails.GetServiceRef(), RemoteAccessViewModel.RemoteAccessType);
            if (RemoteAccessViewModel.ShouldDisplayWarning)
            {
                AGPassthrough.EnsureDeployedAndEnabled(RemoteAccessViewModel.AuthSiteSummary.IISSiteDetails);
            }
        }
    }
}
