using System.Windows.Controls;
using System.Windows;
using Obrotro.Console.CommonControls.Themes;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Chrome to a wizard sidebar
    /// </summary>
    public class WizardSidebarChrome : ContentControl
    {
        /// <summary>
        /// Initializes the <see cref="WizardSidebarChrome"/> class.
        /// </summary>
        static WizardSidebarChrome()
        {
            // Keys the default style to this type so the sidebar uses its own theme template
            // instead of the plain content control one.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof (WizardSidebarChrome), new FrameworkPropertyMetadata(typeof (WizardSidebarChrome)));
        }
    }
}
