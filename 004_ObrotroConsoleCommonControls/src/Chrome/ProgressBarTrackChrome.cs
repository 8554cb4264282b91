using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Control to contain the track of the progress bar in the summary page.
    /// </summary>
    public class ProgressBarTrackChrome : ContentControl
    {
        /// <summary>
        /// Initializes static members of the ProgressBarTrackChrome class.
        /// </summary>
        static ProgressBarTrackChrome()
        {
            // Lets the theme supply the track's template through a style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressBarTrackChrome), new FrameworkPropertyMetadata(typeof(ProgressBarTrackChrome)));
        }
    }
}
