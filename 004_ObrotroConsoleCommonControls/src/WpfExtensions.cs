using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// Visual tree look-ups and property forwarding that the list controls use.
    /// </summary>
    public static class WpfExtensions
    {
        /// <summary>
        /// The nearest visual ancestor of the given type, or null.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return (T)parent;
        }

        /// <summary>
        /// The first visual descendant of the given type, depth first, or null.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? child.FindVisualChild<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Index of the grid view cell that holds the element within its row presenter, or -1.
        /// </summary>
        public static int GetColumnIndexInListView(this DependencyObject element)
        {
            DependencyObject cell = element;
            DependencyObject parent = VisualTreeHelper.GetParent(cell);
            while (parent != null && !(parent is GridViewRowPresenter))
            {
                cell = parent;
                parent = VisualTreeHelper.GetParent(cell);
            }
            if (parent == null)
            {
                return -1;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                if (ReferenceEquals(VisualTreeHelper.GetChild(parent, i), cell))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Binds each of the properties on the target one way to the same property on the source.
        /// </summary>
        public static void AddPropertyForwarders(this FrameworkElement target, DependencyObject source, DependencyProperty[] properties)
        {
            foreach (DependencyProperty property in properties)
            {
                target.SetBinding(property, new Binding { Source = source, Path = new PropertyPath(property), Mode = BindingMode.OneWay });
            }
        }
    }
}
