using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Large slab button (for use on the front page) chrome.
    /// </summary>
    public class LargeSlabButtonChrome : SplitButtonChrome
    {
        /// <summary>
        /// Initializes static members of the LargeSlabButtonChrome class.
        /// </summary>
        static LargeSlabButtonChrome()
        {
            // Reuses the split button state logic but takes its own style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LargeSlabButtonChrome), new FrameworkPropertyMetadata(typeof(LargeSlabButtonChrome)));
        }
    }
}
