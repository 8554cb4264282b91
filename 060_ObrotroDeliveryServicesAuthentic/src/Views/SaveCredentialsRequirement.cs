/*
 * View control bound to a string value for the save-credentials option.
 */
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views
{
    public class SaveCredentialsRequirement : FormsViewControlBase<string>
    {
    }
}
