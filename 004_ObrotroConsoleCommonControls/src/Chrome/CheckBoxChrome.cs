using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Generic chrome for a Checkbox control.
    /// </summary>
    public class CheckBoxChrome : CheckBoxChromeBase
    {
        /// <summary>
        /// Initializes static members of the CheckBoxChrome class.
        /// </summary>
        static CheckBoxChrome()
        {
            // Points the default style key at this type so the theme style keyed by CheckBoxChrome
            // is applied rather than an inherited one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBoxChrome), new FrameworkPropertyMetadata(typeof(CheckBoxChrome)));
        }
    }
}
