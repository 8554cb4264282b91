using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Containers the LargeButtons (show on the front page).
    /// </summary>
    public class LargeButtonContainerChrome : ContentControl
    {
        /// <summary>
        /// Initializes static members of the LargeButtonContainerChrome class.
        /// </summary>
        static LargeButtonContainerChrome()
        {
            // Lets the theme supply the container's template through a style keyed by this type,
            // as for the buttons it holds.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LargeButtonContainerChrome), new FrameworkPropertyMetadata(typeof(LargeButtonContainerChrome)));
        }

        /// <summary>
        /// Initializes a new instance of the LargeButtonContainerChrome class.
        /// </summary>
        public LargeButtonContainerChrome()
            : base()
        {
        }
    }
}
