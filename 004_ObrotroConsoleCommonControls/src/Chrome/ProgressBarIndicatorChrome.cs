using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Control to contain the indicator in the progress bar for the summary page.
    /// </summary>
    public class ProgressBarIndicatorChrome : Control
    {
        /// <summary>
        /// Initializes static members of the ProgressBarIndicatorChrome class.
        /// </summary>
        static ProgressBarIndicatorChrome()
        {
            // Lets the theme supply the indicator's template through a style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressBarIndicatorChrome), new FrameworkPropertyMetadata(typeof(ProgressBarIndicatorChrome)));
        }
    }
}
