using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

namespace Obrotro.DeliveryServices.Admin.Roaming.Common.ViewModels
{
    /// <summary>
    /// Shared base for the roaming nodes' dialogs (beacons, gateways, store remote access): an OK
    /// and Cancel dialog that validates its input and saves it.
    /// </summary>
    public abstract class RoamingViewModelBase : DialogViewModelBase
    {
        protected RoamingViewModelBase(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
        }
    }
}
