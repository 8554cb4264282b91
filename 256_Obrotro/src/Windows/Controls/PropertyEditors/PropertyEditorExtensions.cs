/*
 * Provides attached properties that WPF markup can set on property-editor elements to give
 * keyboard focus when they load and to keep a selector's selected item scrolled into view.
 * InitialFocus and InitialFocusName hook the element's Loaded event. On load, either the element
 * itself or the first descendant in its visual tree with the given Name is passed to
 * SetInitialFocusInternal. That method walks up to the nearest ancestor flagged SingleInitialFocus
 * and marks it with the private read-only InitialFocusProcessed flag, so only the first element
 * that passes the enabled and visible checks below it takes focus. AutoScrollSelectedItemIntoView
 * hooks SelectionChanged and SizeChanged on a Selector and brings the selected item's container
 * into view each time.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    /// <summary>
    /// This class implements custom attached properties used by the property editors.
    /// </summary>
    public static class PropertyEditorExtensions
    {
        /// <summary>
        /// Setting this attached flag to true on a FrameworkElement makes the element request focus
        /// on each Loaded event, and setting it to false removes that handler; targets that are not
        /// FrameworkElements are ignored by the change callback.
        /// </summary>
        public static readonly DependencyProperty InitialFocusProperty =
            DependencyProperty.RegisterAttached(
                "InitialFocus", 
                typeof(bool), 
                typeof(PropertyEditorExtensions),
                new FrameworkPropertyMetadata(false, InitialFocusChanged));

        public static bool GetInitialFocus(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(InitialFocusProperty);
        }

        public static void SetInitialFocus(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(InitialFocusProperty, value);
        }

        private static void InitialFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fe = d as FrameworkElement;

            if (fe == null)
            {
                return;
            }

            // The handler is removed for an old true value before it is added for a new one, which
            // keeps at most one Loaded handler per element; WPF calls this callback only when the
            // value actually changes, so true-to-true never reaches here.
            if (e.OldValue != null && (bool)e.OldValue)
            {
                DisconnectInitialFocus(fe);
            }

            if (e.NewValue != null && (bool)e.NewValue)
            {
                ConnectInitialFocus(fe);
            }
        }

        private static void ConnectInitialFocus(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded += InitialFocus_Loaded;
        }

        private static void DisconnectInitialFocus(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded -= InitialFocus_Loaded;
        }

        /// <summary>
        /// Loaded can fire again each time the element re-enters the tree, so focus is requested
        /// again unless a SingleInitialFocus ancestor was already processed.
        /// </summary>
        private static void InitialFocus_Loaded(object sender, RoutedEventArgs e)
        {
            SetInitialFocusInternal((UIElement)sender);
        }

        /// <summary>
        /// Names a descendant to focus on load instead of the element itself; any non-null string
        /// hooks Loaded, and null unhooks it.
        /// </summary>
        public static readonly DependencyProperty InitialFocusNameProperty =
            DependencyProperty.RegisterAttached(
                "InitialFocusName", 
                typeof(string), 
                typeof(PropertyEditorExtensions),
                new FrameworkPropertyMetadata(null, InitialFocusNameChanged));

        public static string GetInitialFocusName(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(InitialFocusNameProperty);
        }

        public static void SetInitialFocusName(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(InitialFocusNameProperty, value);
        }

        private static void InitialFocusNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fe = d as FrameworkElement;

            if (fe == null)
            {
                return;
            }

            // Any non-null old value had a handler attached, so a change from one name to another
            // detaches and reattaches, leaving a single subscription.
            if (e.OldValue != null)
            {
                DisconnectInitialFocusName(fe);
            }

            if (e.NewValue != null)
            {
                ConnectInitialFocusName(fe);
            }
        }

        private static void ConnectInitialFocusName(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded += InitialFocusName_Loaded;
        }

        private static void DisconnectInitialFocusName(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded -= InitialFocusName_Loaded;
        }

        private static void InitialFocusName_Loaded(object sender, RoutedEventArgs e)
        {
            DependencyObject dependencyObject = (DependencyObject)sender;
            // The name is read at load time, so the value current at Loaded is the one searched
            // for; if no descendant matches, nothing is focused.
            FrameworkElement child = FindChild(dependencyObject, GetInitialFocusName(dependencyObject));

            if (child != null)
            {
                SetInitialFocusInternal(child);
            }
        }

        /// <summary>
        /// Private read-only marker stored on the SingleInitialFocus ancestor; only this class
        /// holds the key, so only SetInitialFocusInternal can set it.
        /// </summary>
        private static readonly DependencyPropertyKey InitialFocusProcessedPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "InitialFocusProcessed",
                typeof(bool),
                typeof(PropertyEditorExtensions),
                new FrameworkPropertyMetadata(false));

        private static readonly DependencyProperty InitialFocusProcessedProperty = InitialFocusProcessedPropertyKey.DependencyProperty;

        private static bool GetInitialFocusProcessed(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(InitialFocusProcessedProperty);
        }

        private static void SetInitialFocusProcessed(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(InitialFocusProcessedPropertyKey, value);
        }

        /// <summary>
        /// Attached flag for Selector controls; any other element type is ignored by the change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty AutoScrollSelectedItemIntoViewProperty =
            DependencyProperty.RegisterAttached(
                "AutoScrollSelectedItemIntoView",
                typeof(bool),
                typeof(PropertyEditorExtensions),
                new FrameworkPropertyMetadata(false, AutoScrollSelectedItemIntoViewChanged));

        public static bool GetAutoScrollSelectedItemIntoView(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(AutoScrollSelectedItemIntoViewProperty);
        }

        public static void SetAutoScrollSelectedItemIntoView(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(AutoScrollSelectedItemIntoViewProperty, value);
        }

        private static void AutoScrollSelectedItemIntoViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = d as Selector;

            if (selector == null)
            {
                return;
            }

            if (e.OldValue != null && (bool)e.OldValue)
            {
                DisconnectAutoScrollSelectedItemIntoView(selector);
            }

            if (e.NewValue != null && (bool)e.NewValue)
            {
                ConnectAutoScrollSelectedItemIntoView(selector);
            }
        }

        private static void ConnectAutoScrollSelectedItemIntoView(Selector selector)
        {
            selector.SelectionChanged += AutoScrollSelectedItemIntoView_SelectionChanged;
            // SizeChanged is watched as well, so the selected item is brought back into view after
            // a resize and not only after a new selection.
            selector.SizeChanged += AutoScrollSelectedItemIntoView_SizeChanged;
        }

        private static void DisconnectAutoScrollSelectedItemIntoView(Selector selector)
        {
            selector.SelectionChanged -= AutoScrollSelectedItemIntoView_SelectionChanged;
            selector.SizeChanged -= AutoScrollSelectedItemIntoView_SizeChanged;
        }

        private static void AutoScrollSelectedItemIntoView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AutoScrollSelectedItemIntoViewInternal((Selector)sender);
        }

        private static void AutoScrollSelectedItemIntoView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AutoScrollSelectedItemIntoViewInternal((Selector)sender);
        }

        private static void AutoScrollSelectedItemIntoViewInternal(Selector selector)
        {
            if (selector == null)
            {
                return;
            }

            object selectedItem = selector.SelectedItem;

            if (selectedItem != null)
            {
                // ContainerFromItem returns null when no container exists for the item, for
                // example one not yet generated under virtualization; nothing is scrolled then.
                FrameworkElement selectedItemElement = selector.ItemContainerGenerator.ContainerFromItem(selectedItem) as FrameworkElement;

                if (selectedItemElement != null)
                {
                    selectedItemElement.BringIntoView();
                }
            }
        }

        /// <summary>
        /// Set on an ancestor to allow only one initial-focus request among the elements below it;
        /// it has no change callback and is read only by the upward walk in
        /// SetInitialFocusInternal.
        /// </summary>
        public static readonly DependencyProperty SingleInitialFocusProperty =
            DependencyProperty.RegisterAttached(
                "SingleInitialFocus",
                typeof(bool),
                typeof(PropertyEditorExtensions),
                new FrameworkPropertyMetadata(false));

        public static bool GetSingleInitialFocus(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(SingleInitialFocusProperty);
        }

        public static void SetSingleInitialFocus(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(SingleInitialFocusProperty, value);
        }

        /// <summary>
        /// Searches depth-first, pre-order, below parent; parent itself is not tested. Each child
        /// is checked before its own descendants, and the first match in that order is returned, or
        /// null if there is none.
        /// </summary>
        private static FrameworkElement FindChild(DependencyObject parent, string childName)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                FrameworkElement childFrameworkElement = child as FrameworkElement;

                if (childFrameworkElement != null && childFrameworkElement.Name != null && childFrameworkElement.Name == childName)
                {
                    return childFrameworkElement;
                }

                childFrameworkElement = FindChild(child, childName);

                if (childFrameworkElement != null)
                {
                    return childFrameworkElement;
                }
            }

            return null;
        }

        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        private static void SetInitialFocusInternal(UIElement element)
        {
            // This return happens before the ancestor walk, so a disabled or hidden element leaves
            // the SingleInitialFocus ancestor free for a later element.
            if (!element.IsEnabled || element.Visibility != Visibility.Visible)
            {
                return;
            }

            // For an element that cannot take focus itself, the currently focused element moves
            // focus, to the first stop if it is enabled and otherwise to the next; execution then
            // continues into the steps below.
            if (!element.Focusable)
            {
                FrameworkElement focusedElement = Keyboard.FocusedElement as FrameworkElement;

                if (focusedElement != null)
                {
                    focusedElement.MoveFocus(new TraversalRequest(focusedElement.IsEnabled ? FocusNavigationDirection.First : FocusNavigationDirection.Next));
                }
            }

            // Walks from the element itself up through its visual parents and stops at the nearest
            // one with SingleInitialFocus. If an earlier element already processed it, this
            // request is dropped; otherwise it is marked. Example: two editors under one flagged
            // panel both load; the first marks the panel and takes focus, and the second returns
            // here.
            DependencyObject parent = element;

            while (parent != null)
            {
                if (GetSingleInitialFocus(parent))
                {
                    if (GetInitialFocusProcessed(parent))
                    {
                        return;
                    }

                    SetInitialFocusProcessed(parent, true);
                    break;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            // For an ItemsControl, focus goes to the container of the selected item when one is
            // found; otherwise the control itself is focused.
            ItemsControl itemsControl = element as ItemsControl;

            if (itemsControl != null)
            {
                object selectedItem = null;

                if (itemsControl is Selector)
                {
                    selectedItem = ((Selector)itemsControl).SelectedItem;
                }
                else if (itemsControl is TreeView)
                {
                    selectedItem = ((TreeView)itemsControl).SelectedItem;
                }

                if (selectedItem != null)
                {
                    // The control's own generator maps only its direct items, so for a TreeView
                    // with a nested item selected this yields null and the TreeView itself is
                    // focused.
                    UIElement selectedElement = (UIElement)itemsControl.ItemContainerGenerator.ContainerFromItem(selectedItem);

                    if (selectedElement != null)
                    {
                        selectedElement.Focus();
                        return;
                    }
                }

                element.Focus();
                return;
            }

            RadioButton radioButton = element as RadioButton;

            if (radioButton != null)
            {
                // A false or null (indeterminate) IsChecked leaves focus untouched, so only a
                // checked radio button takes initial focus; the ancestor was already marked
                // processed either way.
                if (radioButton.IsChecked != null)
                {
                    if ((bool)radioButton.IsChecked)
                    {
                        element.Focus();
                    }
                }

                return;
            }

            element.Focus();
        }
    }
}
