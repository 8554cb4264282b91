using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Chrome for split buttons; the large front page buttons reuse its state logic.
    /// </summary>
    public class SplitButtonChrome : ButtonChromeBase
    {
        /// <summary>
        /// Initializes static members of the SplitButtonChrome class.
        /// </summary>
        static SplitButtonChrome()
        {
            // Lets the theme supply this chrome's template through a style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButtonChrome), new FrameworkPropertyMetadata(typeof(SplitButtonChrome)));
        }
    }
}
