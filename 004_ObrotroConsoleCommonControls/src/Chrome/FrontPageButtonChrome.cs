using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Chrome for the buttons on the frontpage of the MMC.
    /// </summary>
    public class FrontPageButtonChrome : ButtonChromeBase
    {
        /// <summary>
        /// Initializes static members of the FrontPageButtonChrome class.
        /// </summary>
        static FrontPageButtonChrome()
        {
            // Lets the theme supply this chrome's template through a style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FrontPageButtonChrome), new FrameworkPropertyMetadata(typeof(FrontPageButtonChrome)));        
        }
    }
}
