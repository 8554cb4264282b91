/*
 * Page served by CancelledView, reading result, status and messages from ViewData.
 */
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views
{
    public class Cancelled : FormsViewBase
    {
    }
}
