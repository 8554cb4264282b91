using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Controls;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views
{
    /// <summary>
    /// A view control carrying a string value. It adds nothing to its base.
    /// </summary>
    public class SaveCredentialsRequirement : FormsViewControlBase<string>
    {
    }
}
