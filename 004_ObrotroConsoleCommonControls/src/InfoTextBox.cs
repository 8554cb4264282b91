using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// Text box whose look, with its help text, comes from the style keyed to this type; the numeric
    /// and search boxes are built around one.
    /// </summary>
    public class InfoTextBox : TextBox
    {
        static InfoTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InfoTextBox), new FrameworkPropertyMetadata(typeof(InfoTextBox)));
        }
    }
}
