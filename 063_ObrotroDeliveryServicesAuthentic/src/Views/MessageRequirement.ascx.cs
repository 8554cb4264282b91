/*
 * User control typed to a sequence of FormsMessage entries, with inherited localisation helpers.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views
{
    public class MessageRequirement : FormsViewControlBase<IEnumerable<FormsMessage>>
    {
    }
}
