/*
 * User control typed to a FormsViewButton model, with inherited localisation helpers.
 */
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views
{
    public class ButtonRequirement : FormsViewControlBase<FormsViewButton>
    {
    }
}
