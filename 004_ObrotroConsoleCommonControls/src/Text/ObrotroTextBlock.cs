using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Text
{
    /// <summary>
    /// The text block of the console's own look, a distinct type that a style can be keyed on.
    /// </summary>
    public class ObrotroTextBlock : TextBlock
    {
    }
}
