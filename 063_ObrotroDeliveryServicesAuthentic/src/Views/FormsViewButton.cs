/*
 * Plain model of a button's id, visible text and assistive text, used by ButtonRequirement.
 */
namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views
{
    public class FormsViewButton
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string AssistiveText { get; set; }
    }
}
