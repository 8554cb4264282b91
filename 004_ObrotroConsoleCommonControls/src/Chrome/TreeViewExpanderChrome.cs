using Obrotro.Console.CommonControls.Themes;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Visual representation for expand / collapse toggle on treeview items
    /// </summary>
    public class TreeViewExpanderChrome : CheckBoxChromeBase
    {
        /// <summary>
        /// Check box chrome used as a tree item toggle, so its checked state maps to expanded.
        /// </summary>
        static TreeViewExpanderChrome()
        {
            // Keys the default style to this type so it does not inherit the base check box chrome
            // style.
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TreeViewExpanderChrome), new System.Windows.FrameworkPropertyMetadata(typeof(TreeViewExpanderChrome)));
        }
    }
}
