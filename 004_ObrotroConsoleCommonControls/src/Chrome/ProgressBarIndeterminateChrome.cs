using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Control to contain the indeterminate progress bar in the summary report page
    /// </summary>
    public class ProgressBarIndeterminateChrome : Control
    {
        /// <summary>
        /// Initializes static members of the ProgressBarIndeterminateChrome class.
        /// </summary>
        static ProgressBarIndeterminateChrome()
        {
            // Lets the theme supply this part's template through a style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressBarIndeterminateChrome), new FrameworkPropertyMetadata(typeof(ProgressBarIndeterminateChrome)));
        }
    }
}
