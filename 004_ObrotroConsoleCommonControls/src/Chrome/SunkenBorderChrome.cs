using Obrotro.Console.CommonControls.Themes;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Draws a border in a sunken style.
    /// </summary>
    public class SunkenBorderChrome : ButtonChromeBase
    {
        /// <summary>
        /// Initializes the <see cref="SunkenBorderChrome"/> class.
        /// </summary>
        static SunkenBorderChrome()
        {
            // Keys the default style to this type so the theme can draw the sunken border instead
            // of the base button chrome look.
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SunkenBorderChrome), new System.Windows.FrameworkPropertyMetadata(typeof(SunkenBorderChrome)));
        }
    }
}
