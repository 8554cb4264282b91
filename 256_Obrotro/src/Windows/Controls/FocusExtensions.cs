using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Obrotro.Windows.Controls
{
    /// <summary>
    /// Extensions to address focus issues.
    /// </summary>
    public static class FocusExtensions
    {
        #region FocusOnLoad attached property

        /// <summary>
        /// Identifies the FocusOnLoad attached property.
        /// </summary>
        public static readonly DependencyProperty FocusOnLoadProperty =
            DependencyProperty.RegisterAttached("FocusOnLoad", typeof(bool), typeof(FocusExtensions),
            new FrameworkPropertyMetadata(false, FocusOnLoadChanged));

        /// <summary>
        /// Gets the "focus on load" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to get the attached property on.</param>
        /// <returns>The value of the FocusOnLoad attached property.</returns>
        public static bool GetFocusOnLoad(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(FocusOnLoadProperty);
        }

        /// <summary>
        /// Sets the "focus on load" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to set the attached property on.</param>
        /// <param name="value">The new value of the FocusOnLoad attached property.</param>
        public static void SetFocusOnLoad(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(FocusOnLoadProperty, value);
        }

        /// <summary>
        /// Called when the attached property "FocusOnLoad" changed for a particular DependencyObject.
        /// </summary>
        /// <param name="d">The DependencyObject instance that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private static void FocusOnLoadChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Attaching to anything that is not a FrameworkElement does nothing, because only
            // FrameworkElement exposes the Loaded event used here.
            FrameworkElement element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // Unhooking on the old value before hooking on the new one keeps at most one handler
            // attached, so toggling the property never makes focus run twice per load.
            if (e.OldValue != null && (bool)e.OldValue)
            {
                element.Loaded -= FocusOnLoad_Loaded;
            }

            if (e.NewValue != null && (bool)e.NewValue)
            {
                element.Loaded += FocusOnLoad_Loaded;
            }
        }

        /// <summary>
        /// Called when a FrameworkElement to which the "FocusOnLoad" attached property is associated
        /// raises the "Loaded" event. This is set after a FrameworkElement
        /// whenever the "FocusOnLoad" property is enabled.
        /// </summary>
        /// <param name="sender">The sender of the event notification.</param>
        /// <param name="e">Event arguments.</param>
        private static void FocusOnLoad_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on every Loaded, not just the first one, so an element that is unloaded
            // and reloaded is focused again unless a SingleFocus ancestor blocks it.
            SetFocusInternal((UIElement)sender);
        }

        #endregion FocusOnLoad attached property

        #region FocusOnLoadName attached property

        /// <summary>
        /// Identifies the FocusOnLoadName attached property.
        /// </summary>
        public static readonly DependencyProperty FocusOnLoadNameProperty =
            DependencyProperty.RegisterAttached("FocusOnLoadName", typeof(string), typeof(FocusExtensions),
            new FrameworkPropertyMetadata(FocusOnLoadNameChanged));

        /// <summary>
        /// Gets the "focus on load name" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to get the attached property on.</param>
        /// <returns>The value of the FocusOnLoadName attached property.</returns>
        public static string GetFocusOnLoadName(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(FocusOnLoadNameProperty);
        }

        /// <summary>
        /// Sets the "focus on load name" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to set the attached property on.</param>
        /// <param name="value">The new value of the FocusOnLoadName attached property.</param>
        public static void SetFocusOnLoadName(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(FocusOnLoadNameProperty, value);
        }

        /// <summary>
        /// Called when the attached property "FocusOnLoadName" changed for a particular DependencyObject.
        /// </summary>
        /// <param name="d">The DependencyObject instance that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private static void FocusOnLoadNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // Any non-null name counts as enabled here, so renaming from "a" to "b" unhooks and
            // rehooks the same handler. The new name is read again when Loaded fires.
            if (e.OldValue != null)
            {
                element.Loaded -= FocusOnLoadName_Loaded;
            }

            if (e.NewValue != null)
            {
                element.Loaded += FocusOnLoadName_Loaded;
            }
        }

        /// <summary>
        /// Called when a FrameworkElement to which the "FocusOnLoadName" property is associated
        /// raises the "Loaded" event. This is set after a FrameworkElement
        /// whenever the "FocusOnLoadName" property is defined.
        /// </summary>
        /// <param name="sender">The sender of the event notification.</param>
        /// <param name="e">Event arguments.</param>
        private static void FocusOnLoadName_Loaded(object sender, RoutedEventArgs e)
        {
            // The name is read at Loaded time, so the latest value of the property is the one
            // used.
            DependencyObject dependencyObject = (DependencyObject)sender;
            // Only descendants in the visual tree are searched. An element whose template has not
            // been applied yet has no visual children, and then no focus is set.
            FrameworkElement child = FindChild(dependencyObject, GetFocusOnLoadName(dependencyObject));
            if (child == null)
            {
                return;
            }

            SetFocusInternal(child);
        }

        #endregion FocusOnLoadName attached property


        #region FocusOnVisible attached property

        /// <summary>
        /// Identifies the FocusOnVisible attached property.
        /// </summary>
        public static readonly DependencyProperty FocusOnVisibleProperty =
            DependencyProperty.RegisterAttached("FocusOnVisible", typeof(bool), typeof(FocusExtensions),
            new FrameworkPropertyMetadata(FocusOnVisibleChanged));

        /// <summary>
        /// Gets the "focus on visible" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to get the attached property on.</param>
        /// <returns>The value of the FocusOnVisible attached property.</returns>
        public static bool GetFocusOnVisible(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(FocusOnVisibleProperty);
        }

        /// <summary>
        /// Sets the "focus on visible" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to set the attached property on.</param>
        /// <param name="value">The new value of the FocusOnVisible attached property.</param>
        public static void SetFocusOnVisible(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(FocusOnVisibleProperty, value);
        }

        /// <summary>
        /// Called when the attached property "FocusOnVisible" changed for a particular DependencyObject.
        /// </summary>
        /// <param name="d">The DependencyObject instance that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private static void FocusOnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // The same rule applies as for FocusOnLoad. The handler is removed only when the old
            // value was true, so it is never attached twice.
            if (e.OldValue != null && (bool)e.OldValue)
            {
                element.IsVisibleChanged -= FocusOnVisible_IsVisibleChanged;
            }

            if (e.NewValue != null && (bool)e.NewValue)
            {
                element.IsVisibleChanged += FocusOnVisible_IsVisibleChanged;
            }
        }

        /// <summary>
        /// Called when a FrameworkElement to which the "FocusOnVisible" attached property is associated
        /// raises the "IsVisibleChanged" event. This is set after a FrameworkElement
        /// whenever the "FocusOnVisible" property is enabled.
        /// </summary>
        /// <param name="sender">The sender of the event notification.</param>
        /// <param name="e">Event arguments.</param>
        private static void FocusOnVisible_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires when the element is both shown and hidden. Only the
            // transition to visible moves focus.
            if (e.NewValue == null || !(bool)e.NewValue)
            {
                return;
            }

            SetFocusInternal((UIElement)sender);
        }

        #endregion FocusOnVisible attached property

        #region FocusOnVisibleName attached property

        /// <summary>
        /// Identifies the FocusOnVisibleName attached property.
        /// </summary>
        public static readonly DependencyProperty FocusOnVisibleNameProperty =
            DependencyProperty.RegisterAttached("FocusOnVisibleName", typeof(string), typeof(FocusExtensions),
            new FrameworkPropertyMetadata(FocusOnVisibleNameChanged));

        /// <summary>
        /// Gets the "focus on visible name" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to get the attached property on.</param>
        /// <returns>The value of the FocusOnVisibleName attached property.</returns>
        public static string GetFocusOnVisibleName(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(FocusOnVisibleNameProperty);
        }

        /// <summary>
        /// Sets the "focus on visible name" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to set the attached property on.</param>
        /// <param name="value">The new value of the FocusOnVisibleName attached property.</param>
        public static void SetFocusOnVisibleName(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(FocusOnVisibleNameProperty, value);
        }

        /// <summary>
        /// Called when the attached property "FocusOnVisibleName" changed for a particular DependencyObject.
        /// </summary>
        /// <param name="d">The DependencyObject instance that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private static void FocusOnVisibleNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // Any non-null name keeps the handler attached. Setting the property to null is the
            // only way to detach it.
            if (e.OldValue != null)
            {
                element.IsVisibleChanged -= FocusOnVisibleName_IsVisibleChanged;
            }

            if (e.NewValue != null)
            {
                element.IsVisibleChanged += FocusOnVisibleName_IsVisibleChanged;
            }
        }

        /// <summary>
        /// Called when a FrameworkElement to which the "FocusOnVisibleName" attached property is associated
        /// raises the "IsVisibleChanged" event. This is set after a FrameworkElement
        /// whenever the "FocusOnVisibleName" property is defined.
        /// </summary>
        /// <param name="sender">The sender of the event notification.</param>
        /// <param name="e">Event arguments.</param>
        private static void FocusOnVisibleName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null || !(bool)e.NewValue)
            {
                return;
            }

            DependencyObject dependencyObject = (DependencyObject)sender;
            // The search runs again each time the element becomes visible, so children created
            // while it was hidden can still be found.
            FrameworkElement child = FindChild(dependencyObject, GetFocusOnVisibleName(dependencyObject));
            if (child == null)
            {
                return;
            }

            SetFocusInternal(child);
        }

        #endregion FocusOnVisibleName attached property

        #region FocusProcessed attached property

        /// <summary>
        /// Identifies the FocusProcessedProperty attached property key. This is 
        /// a private configurable value that will be set when focus is calculated for a given
        /// parent and all its children.
        /// </summary>
        private static readonly DependencyPropertyKey FocusProcessedPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("FocusProcessed", typeof(bool), typeof(FocusExtensions),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the FocusProcessedProperty attached property.
        /// </summary>
        private static readonly DependencyProperty FocusProcessedProperty = FocusProcessedPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets the "focus on processed" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to get the attached property on.</param>
        /// <returns>The value of the FocusProcessed attached property.</returns>
        private static bool GetFocusProcessed(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(FocusProcessedProperty);
        }

        /// <summary>
        /// Sets the "focus on processed" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to set the attached property on.</param>
        /// <param name="value">The new value of the FocusProcessed attached property.</param>
        private static void SetFocusProcessed(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(FocusProcessedPropertyKey, value);
        }

        #endregion FocusProcessed attached property

        #region SingleFocus attached property

        /// <summary>
        /// Identifies the SingleFocus attached property.
        /// </summary>
        public static readonly DependencyProperty SingleFocusProperty =
            DependencyProperty.RegisterAttached("SingleFocus", typeof(bool), typeof(FocusExtensions),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets the "single focus" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to get the attached property on.</param>
        /// <returns>The value of the SingleFocus attached property.</returns>
        public static bool GetSingleFocus(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(SingleFocusProperty);
        }

        /// <summary>
        /// Sets the "single focus" attached property for the DependencyObject instance.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to set the attached property on.</param>
        /// <param name="value">The new value of the SingleFocus attached property.</param>
        public static void SetSingleFocus(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(SingleFocusProperty, value);
        }

        #endregion SingleFocus attached property

        #region Helpers

        /// <summary>
        /// Finds the named FrameworkElement in the logical or visual tree using the specified start point. 
        /// </summary>
        /// <param name="parent">The DependencyObject instance in the tree.</param>
        /// <param name="childName">The name of the FrameworkElement to find in the tree.</param>
        /// <returns>The named FrameworkElement that was found; returns null if no FrameworkElement is found.</returns>
        private static FrameworkElement FindChild(DependencyObject parent, string childName)
        {
            // This is a depth-first, pre-order walk of the visual tree. The first match in that
            // order wins, so a shallower element in a later branch loses to a deeper one in an
            // earlier branch.
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; ++i)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                FrameworkElement element = child as FrameworkElement;
                // A null or empty childName matches only an element whose Name is exactly the same
                // value. Unnamed elements have an empty Name, so an empty childName can match an
                // arbitrary element.
                if (element != null && element.Name != null && element.Name == childName)
                {
                    return element;
                }
                
                element = FindChild(child, childName);
                if (element != null)
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets focus to the element provided.
        /// </summary>
        /// <param name="element">The element to focus.</param>
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        private static void SetFocusInternal(UIElement element)
        {
            // Disabled or non-Visible elements are skipped so that focus is not sent to a control
            // that cannot take it. Note that Visibility is checked, not IsVisible, so a hidden
            // ancestor is not detected.
            if (!element.IsEnabled || element.Visibility != Visibility.Visible)
            {
                return;
            }

            // This walks up to the nearest ancestor that has SingleFocus, including the element
            // itself. Only that nearest one is consulted, and the first request under it wins, so
            // later Loaded or visible events under the same ancestor are ignored.
            DependencyObject parent = element;
            while(parent != null)
            {
                if (GetSingleFocus(parent))
                {
                    if (GetFocusProcessed(parent))
                    {
                        return;
                    }
                    
                    // The flag is set before focus is actually attempted, so a request that then
                    // fails still uses up the single allowance.
                    SetFocusProcessed(parent, true);
                    break;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            ItemsControl ic = element as ItemsControl;
            if (ic != null)
            {
                object o = null;
                // Focus goes to the container of the selected item when one exists.
                // ContainerFromItem returns null for items that have not been generated yet, for
                // example virtualized items, and then the control itself takes focus.
                if (ic is Selector)
                {
                    o = ((Selector)ic).SelectedItem;
                }
                else if (ic is TreeView)
                {
                    // For a TreeView, ContainerFromItem on the root generator finds only top-level
                    // items, so a nested selection falls back to focusing the tree.
                    o = ((TreeView)ic).SelectedItem;
                }

                if (o != null)
                {
                    UIElement child = (UIElement)ic.ItemContainerGenerator.ContainerFromItem(o);
                    if (child != null)
                    {
                        child.Focus();
                        return;
                    }
                }

                element.Focus();
                return;
            }

            RadioButton rb = element as RadioButton;
            if (rb != null)
            {
                // Only a checked RadioButton takes focus, so a group focuses its current choice.
                // Unchecked or indeterminate buttons do nothing, and the call returns without
                // falling through to element.Focus.
                if (rb.IsChecked != null)
                {
                    if (rb.IsChecked.Value)
                    {
                        element.Focus();
                    }
                }

                return;
            }

            element.Focus();
        }
        
        #endregion Helpers
    }
}
