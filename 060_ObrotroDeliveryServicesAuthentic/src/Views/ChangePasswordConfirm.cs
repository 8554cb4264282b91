using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Controls;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views
{
    /// <summary>
    /// Adds nothing to its base. Rendered by ChangePasswordConfirmView.
    /// </summary>
    public class ChangePasswordConfirm : FormsViewBase
    {
    }
}
