/*
 * A content control whose static constructor keys its default style to its own type, so a
 * TopBarChrome theme style, not ContentControl's, supplies its look.
 */
using Obrotro.Console.CommonControls.Themes;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Chrome to a top bar
    /// </summary>
    public class TopBarChrome : System.Windows.Controls.ContentControl
    {
        static TopBarChrome()
        {
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TopBarChrome), new System.Windows.FrameworkPropertyMetadata(typeof(TopBarChrome)));
        }
    }
}
