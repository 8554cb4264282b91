/*
 * Models for a radio button group. The set holds an id, a type, assistive text and its buttons,
 * and each button holds a value and display text.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views
{
    public class FormsViewRadioButton
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }

    public class FormsViewRadioButtonSet
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string AssistiveText { get; set; }
        public IEnumerable<FormsViewRadioButton> Buttons { get; set; }
    }
}
