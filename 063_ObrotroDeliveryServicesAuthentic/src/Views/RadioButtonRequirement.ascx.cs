/*
 * User control typed to a FormsViewRadioButtonSet model, with inherited localisation helpers.
 */
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views
{
    public class RadioButtonRequirement : FormsViewControlBase<FormsViewRadioButtonSet>
    {
    }
}
