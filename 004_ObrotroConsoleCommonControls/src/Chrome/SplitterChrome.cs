using System.Windows.Controls;
using System.Windows;
using Obrotro.Console.CommonControls.Themes;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Chrome to a splitter control
    /// </summary>
    public class SplitterChrome : ContentControl
    {
        /// <summary>
        /// Initializes the <see cref="SplitterChrome"/> class.
        /// </summary>
        static SplitterChrome()
        {
            // Keys the default style to this type so the theme supplies its template rather than
            // the plain content control look.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof (SplitterChrome), new FrameworkPropertyMetadata(typeof (SplitterChrome)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplitterChrome"/> class.
        /// </summary>
        public SplitterChrome()
        {
            // The splitter chrome is purely visual, so it must never take keyboard focus or sit in
            // the tab order.
            Focusable = false;
        }
    }
}
