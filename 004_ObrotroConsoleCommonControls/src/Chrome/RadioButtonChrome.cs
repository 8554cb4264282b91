/*
 * Points the default style key at RadioButtonChrome, so a theme style keyed to this type supplies
 * its look instead of the base's.
 */
namespace Obrotro.Console.CommonControls.Chrome
{
    using CommonControls.Themes;

    public class RadioButtonChrome : CheckBoxChromeBase
    {
        static RadioButtonChrome()
        {
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RadioButtonChrome), new System.Windows.FrameworkPropertyMetadata(typeof(RadioButtonChrome)));
        }
    }
}
