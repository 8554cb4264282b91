using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Text
{
    /// <summary>
    /// The label of a field in the console's second label style, a distinct type that a style can
    /// be keyed on.
    /// </summary>
    public class FieldLabel2 : TextBlock
    {
    }
}
