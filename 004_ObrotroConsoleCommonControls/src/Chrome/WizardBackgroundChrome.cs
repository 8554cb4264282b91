using System.Windows.Controls;
using System.Windows;
using Obrotro.Console.CommonControls.Themes;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Chrome to a wizard background
    /// </summary>
    public class WizardBackgroundChrome : Control
    {
        /// <summary>
        /// Initializes the <see cref="WizardBackgroundChrome"/> class.
        /// </summary>
        static WizardBackgroundChrome()
        {
            // Keys the default style to this type so the theme template, not the bare control,
            // draws the wizard background.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof (WizardBackgroundChrome), new FrameworkPropertyMetadata(typeof (WizardBackgroundChrome)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardBackgroundChrome"/> class.
        /// </summary>
        public WizardBackgroundChrome()
        {
            // Background is decoration only; it must not take keyboard focus or appear in the tab
            // order.
            Focusable = false;
        }
    }
}
