/*
 * View for the change password confirmation page, with no members beyond FormsViewBase.
 */
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views
{
    public class ChangePasswordConfirm : FormsViewBase
    {
    }
}
