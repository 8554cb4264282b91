/*
 * User control typed to a FormsViewLabel model, with inherited localisation helpers.
 */
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views
{
    public class LabelRequirement : FormsViewControlBase<FormsViewLabel>
    {
    }
}
