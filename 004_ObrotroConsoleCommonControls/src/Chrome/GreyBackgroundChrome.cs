using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Background chrome for the grey backgrounds that are displayed around the summary report pages.
    /// </summary>
    public class GreyBackgroundChrome : Control
    {
        /// <summary>
        /// Initializes static members of the GreyBackgroundChrome class.
        /// </summary>
        static GreyBackgroundChrome()
        {
            // Lets the theme supply the background's template through a style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GreyBackgroundChrome), new FrameworkPropertyMetadata(typeof(GreyBackgroundChrome)));
        }

        /// <summary>
        /// Initializes a new instance of the GreyBackgroundChrome class.
        /// </summary>
        public GreyBackgroundChrome()
            : base()
        {
            // Background only, so it must not sit in the keyboard tab order.
            this.Focusable = false;
        }
    }
}
