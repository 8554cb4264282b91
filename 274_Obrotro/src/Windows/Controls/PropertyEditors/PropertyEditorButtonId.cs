/*
 * Button identifiers numbered from Back at 0 through Cancel at 5.
 */
namespace Obrotro.Windows.Controls.PropertyEditors;

public enum PropertyEditorButtonId : int {
    Back,
    Next,
    Finish,
    Accept,
    Apply,
    Cancel
}
