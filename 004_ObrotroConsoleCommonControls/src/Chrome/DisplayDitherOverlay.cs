using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Control that displays a dither overlay over low colour display configurations.
    /// </summary>
    public class DisplayDitherOverlay : Control
    {
        /// <summary>
        /// Initializes static members of the DisplayDitherOverlay class.
        /// </summary>
        static DisplayDitherOverlay()
        {
            // Lets the theme supply the overlay's template through a style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DisplayDitherOverlay), new FrameworkPropertyMetadata(typeof(DisplayDitherOverlay)));
        }

        /// <summary>
        /// Initializes a new instance of the DisplayDitherOverlay class.
        /// </summary>
        public DisplayDitherOverlay()
            : base()
        {
            // The overlay sits on top of other content, so it neither takes focus nor intercepts
            // mouse input.
            this.Focusable = false;
            this.IsHitTestVisible = false;
            // Visible until loaded, so it shows in the designer; the real decision is made only
            // once loaded.
            this.Visibility = Visibility.Visible;

            RoutedEventHandler loadedHandler = (s, e) => this.OnLoaded();
            this.Loaded += loadedHandler;
        }

        /// <summary>
        /// Shows or hides the display dither overlay when it has been loaded.
        /// </summary>
        private void OnLoaded()
        {
            // Collapsed rather than Hidden so a hidden overlay takes no layout space.
            Visibility = ShouldShow() ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Gets a value indicating whether the dither overlay should be displayed.
        /// </summary>
        /// <returns>A value indicating whether the dither overlay should be displayed.</returns>
        private static bool ShouldShow()
        {
            // Only the primary screen is checked; a window on a secondary screen with a different
            // depth is judged by the primary one. 24 bits or more counts as full colour.
            return System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel < 24;
        }
    }
}
