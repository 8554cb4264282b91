using System.Windows.Controls;
using System.Windows;
using Obrotro.Console.CommonControls.Themes;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Chrome to a wizard shadow divider
    /// </summary>
    public class WizardShadowDividerChrome : Control
    {
        /// <summary>
        /// Initializes the <see cref="WizardShadowDividerChrome"/> class.
        /// </summary>
        static WizardShadowDividerChrome()
        {
            // Keys the default style to this type so the theme supplies the divider template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof (WizardShadowDividerChrome), new FrameworkPropertyMetadata(typeof (WizardShadowDividerChrome)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardShadowDividerChrome"/> class.
        /// </summary>
        public WizardShadowDividerChrome()
        {
            // Divider is decoration only; it must not take keyboard focus or appear in the tab
            // order.
            Focusable = false;
        }
    }
}
