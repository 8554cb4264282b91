/*
 * Model for a text input shown through TextboxRequirement, holding ids, type, label text, value,
 * an input constraint and secret and read-only flags.
 */
namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views
{
    public class FormsViewTextbox
    {
        /// <summary>
        /// Defaults are Constraint .+, an empty Value rather than null, and a field that is neither
        /// secret nor read-only.
        /// </summary>
        public FormsViewTextbox()
        {
            Constraint = ".+";
            Value = string.Empty;
            Secret = false;
            ReadOnly = false;
        }

        public string Id { get; set; }
        public string SaveId { get; set; } // the id to store saved values under
        public string Type { get; set; }
        public string AssistiveText { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        public string Constraint { get; set; }
        public bool Secret { get; set; }
        public bool ReadOnly { get; set; }
    }
}
