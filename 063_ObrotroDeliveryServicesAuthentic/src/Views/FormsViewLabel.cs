/*
 * Plain model of a label's type and text, used by LabelRequirement.
 */
namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views
{
    public class FormsViewLabel
    {
        public string Type { get; set; }
        public string Text { get; set; }
    }
}
