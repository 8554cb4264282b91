/*
 * User control typed to a FormsViewTextbox model, with inherited localisation helpers.
 */
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views
{
    public class TextboxRequirement : FormsViewControlBase<FormsViewTextbox>
    {
    }
}
