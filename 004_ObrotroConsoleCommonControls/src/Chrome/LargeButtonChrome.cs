using System;
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Large button (for use on the front page) chrome.
    /// </summary>
    public class LargeButtonChrome : SplitButtonChrome
    {
        /// <summary>
        /// Initializes static members of the LargeButtonChrome class.
        /// </summary>
        static LargeButtonChrome()
        {
            // Reuses the split button state logic but takes its own style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LargeButtonChrome), new FrameworkPropertyMetadata(typeof(LargeButtonChrome)));
        }
    }
}
