using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Obrotro.Windows.Controls.PropertyEditors
{
  /// <summary>
  /// Attached properties for settings pages: initial keyboard focus by flag or by child name, at
  /// most one initial focus per marked subtree, keeping a selector's selected item scrolled into
  /// view, and focusing an element when a flag turns true.
  /// </summary>
  public static class PropertyEditorExtensions
  {
    /// <summary>
    /// Identifies the <see cref="InitialFocusProperty"/> attached property.
    /// </summary>
    public static readonly DependencyProperty InitialFocusProperty = DependencyProperty.RegisterAttached("InitialFocus", typeof(bool), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(false, InitialFocusChanged));

    /// <summary>
    /// Gets the <see cref="InitialFocusProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="dependencyObject">The object for which to retrieve the current value of the <see cref="InitialFocusProperty"/> attached
    /// property.</param>
    public static bool GetInitialFocus(DependencyObject dependencyObject)
    {
      if (dependencyObject == null)
        throw new ArgumentNullException("dependencyObject");
      return (bool) dependencyObject.GetValue(InitialFocusProperty);
    }

    /// <summary>
    /// Sets the <see cref="InitialFocusProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="dependencyObject">The object to which to set the value of the <see cref="InitialFocusProperty"/> attached
    /// property.</param>
    /// <param name="value">The value to be set.</param>
    public static void SetInitialFocus(DependencyObject dependencyObject, bool value)
    {
      if (dependencyObject == null)
        throw new ArgumentNullException("dependencyObject");
      dependencyObject.SetValue(InitialFocusProperty, value);
    }

    /// <summary>
    /// Only FrameworkElement targets are wired, because they raise Loaded; on other objects the
    /// value is stored but has no effect.
    /// </summary>
    static void InitialFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var frameworkElement = d as FrameworkElement;
      if (frameworkElement == null)
        return;
      // The handler is removed before any re-add so a true-to-true change never subscribes twice.
      if ((e.OldValue != null) && ((bool) e.OldValue))
        DisconnectInitialFocus(frameworkElement);
      if ((e.NewValue != null) && ((bool) e.NewValue))
        ConnectInitialFocus(frameworkElement);
    }

    static void ConnectInitialFocus(FrameworkElement frameworkElement)
    {
      frameworkElement.Loaded += InitialFocus_Loaded;
    }

    static void DisconnectInitialFocus(FrameworkElement frameworkElement)
    {
      frameworkElement.Loaded -= InitialFocus_Loaded;
    }

    /// <summary>
    /// Runs on every Loaded, so an element that is unloaded and loaded again tries to take focus
    /// again unless a SingleInitialFocus ancestor has already been used.
    /// </summary>
    static void InitialFocus_Loaded(object sender, RoutedEventArgs e)
    {
      SetInitialFocusInternal((UIElement) sender);
    }

    /// <summary>
    /// Identifies the <see cref="InitialFocusNameProperty"/> attached property.
    /// </summary>
    public static readonly DependencyProperty InitialFocusNameProperty = DependencyProperty.RegisterAttached("InitialFocusName", typeof(string), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(null, InitialFocusNameChanged));

    /// <summary>
    /// Gets the <see cref="InitialFocusNameProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="dependencyObject">The object for which to retrieve the current value of the <see cref="InitialFocusNameProperty"/> attached
    /// property.</param>
    public static string GetInitialFocusName(DependencyObject dependencyObject)
    {
      if (dependencyObject == null)
        throw new ArgumentNullException("dependencyObject");
      return (string) dependencyObject.GetValue(InitialFocusNameProperty);
    }

    /// <summary>
    /// Sets the <see cref="InitialFocusNameProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="dependencyObject">The object to which to set the value of the <see cref="InitialFocusNameProperty"/> attached
    /// property.</param>
    /// <param name="value">The value to be set.</param>
    public static void SetInitialFocusName(DependencyObject dependencyObject, string value)
    {
      if (dependencyObject == null)
        throw new ArgumentNullException("dependencyObject");
      dependencyObject.SetValue(InitialFocusNameProperty, value);
    }

    /// <summary>
    /// Any non-null name, including an empty string, subscribes; changing one name to another
    /// removes and re-adds the same handler, so it stays subscribed once.
    /// </summary>
    static void InitialFocusNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var frameworkElement = d as FrameworkElement;
      if (frameworkElement == null)
        return;
      if (e.OldValue != null)
        DisconnectInitialFocusName(frameworkElement);
      if (e.NewValue != null)
        ConnectInitialFocusName(frameworkElement);
    }

    static void ConnectInitialFocusName(FrameworkElement frameworkElement)
    {
      frameworkElement.Loaded += InitialFocusName_Loaded;
    }

    static void DisconnectInitialFocusName(FrameworkElement frameworkElement)
    {
      frameworkElement.Loaded -= InitialFocusName_Loaded;
    }

    /// <summary>
    /// The search starts below the sender, so the sender itself is never matched by name; if
    /// nothing matches, focus is left alone.
    /// </summary>
    static void InitialFocusName_Loaded(object sender, RoutedEventArgs e)
    {
      var searchElement = (DependencyObject) sender;
      var initialFocusElement = FindChild(searchElement, GetInitialFocusName(searchElement));
      if (initialFocusElement != null)
        SetInitialFocusInternal(initialFocusElement);
    }

    /// <summary>
    /// Read-only and private, so only this class can mark a SingleInitialFocus scope as already
    /// used.
    /// </summary>
    static readonly DependencyPropertyKey InitialFocusProcessedPropertyKey = DependencyProperty.RegisterAttachedReadOnly("InitialFocusProcessed", typeof(bool), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(false));
    static readonly DependencyProperty InitialFocusProcessedProperty = InitialFocusProcessedPropertyKey.DependencyProperty;

    static bool GetInitialFocusProcessed(DependencyObject dependencyObject)
    {
      return (bool) dependencyObject.GetValue(InitialFocusProcessedProperty);
    }

    static void SetInitialFocusProcessed(DependencyObject dependencyObject, bool value)
    {
      dependencyObject.SetValue(InitialFocusProcessedPropertyKey, value);
    }

    /// <summary>
    /// Identifies the <see cref="AutoScrollSelectedItemIntoViewProperty"/> attached property.
    /// </summary>
    public static readonly DependencyProperty AutoScrollSelectedItemIntoViewProperty = DependencyProperty.RegisterAttached("AutoScrollSelectedItemIntoView", typeof(bool), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(false, AutoScrollSelectedItemIntoViewChanged));

    /// <summary>
    /// Gets the <see cref="AutoScrollSelectedItemIntoViewProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="dependencyObject">The object for which to retrieve the current value of the <see cref="AutoScrollSelectedItemIntoViewProperty"/> attached
    /// property.</param>
    public static bool GetAutoScrollSelectedItemIntoView(DependencyObject dependencyObject)
    {
      if (dependencyObject == null)
        throw new ArgumentNullException("dependencyObject");
      return (bool) dependencyObject.GetValue(AutoScrollSelectedItemIntoViewProperty);
    }

    /// <summary>
    /// Sets the <see cref="AutoScrollSelectedItemIntoViewProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="dependencyObject">The object to which to set the value of the <see cref="AutoScrollSelectedItemIntoViewProperty"/> attached
    /// property.</param>
    /// <param name="value">The value to be set.</param>
    public static void SetAutoScrollSelectedItemIntoView(DependencyObject dependencyObject, bool value)
    {
      if (dependencyObject == null)
        throw new ArgumentNullException("dependencyObject");
      dependencyObject.SetValue(AutoScrollSelectedItemIntoViewProperty, value);
    }

    /// <summary>
    /// Only Selector targets are wired; on any other control the flag has no effect.
    /// </summary>
    static void AutoScrollSelectedItemIntoViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var selector = d as Selector;
      if (selector == null)
        return;
      if ((e.OldValue != null) && ((bool) e.OldValue))
        DisconnectAutoScrollSelectedItemIntoView(selector);
      if ((e.NewValue != null) && ((bool) e.NewValue))
        ConnectAutoScrollSelectedItemIntoView(selector);
    }

    static void ConnectAutoScrollSelectedItemIntoView(Selector selector)
    {
      selector.SelectionChanged += AutoScrollSelectedItemIntoView_SelectionChanged;
      // SizeChanged is handled as well as SelectionChanged, so a selection that went out of view
      // after a resize is brought back.
      selector.SizeChanged += AutoScrollSelectedItemIntoView_SizeChanged;
    }

    static void DisconnectAutoScrollSelectedItemIntoView(Selector selector)
    {
      selector.SelectionChanged -= AutoScrollSelectedItemIntoView_SelectionChanged;
      selector.SizeChanged -= AutoScrollSelectedItemIntoView_SizeChanged;
    }

    static void AutoScrollSelectedItemIntoView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      AutoScrollSelectedItemIntoViewInternal((Selector) sender);
    }

    static void AutoScrollSelectedItemIntoView_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      AutoScrollSelectedItemIntoViewInternal((Selector) sender);
    }

    /// <summary>
    /// ContainerFromItem returns null for an item whose container is not generated, for example one
    /// virtualised away, and then nothing is scrolled.
    /// </summary>
    static void AutoScrollSelectedItemIntoViewInternal(Selector selector)
    {
      if (selector == null)
        return;
      var selectedItem = selector.SelectedItem;
      if (selectedItem == null)
        return;
      var selectedItemContainer = selector.ItemContainerGenerator.ContainerFromItem(selectedItem) as FrameworkElement;
      if (selectedItemContainer != null)
        selectedItemContainer.BringIntoView();
    }

    /// <summary>
    /// Identifies the <see cref="SingleInitialFocusProperty"/> attached property.
    /// </summary>
    public static readonly DependencyProperty SingleInitialFocusProperty = DependencyProperty.RegisterAttached("SingleInitialFocus", typeof(bool), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Gets the <see cref="SingleInitialFocusProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="dependencyObject">The object for which to retrieve the current value of the <see cref="SingleInitialFocusProperty"/> attached
    /// property.</param>
    public static bool GetSingleInitialFocus(DependencyObject dependencyObject)
    {
      if (dependencyObject == null)
        throw new ArgumentNullException("dependencyObject");
      return (bool) dependencyObject.GetValue(SingleInitialFocusProperty);
    }

    /// <summary>
    /// Sets the <see cref="SingleInitialFocusProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="dependencyObject">The object to which to set the value of the <see cref="SingleInitialFocusProperty"/> attached
    /// property.</param>
    /// <param name="value">The value to be set.</param>
    public static void SetSingleInitialFocus(DependencyObject dependencyObject, bool value)
    {
      if (dependencyObject == null)
        throw new ArgumentNullException("dependencyObject");
      dependencyObject.SetValue(SingleInitialFocusProperty, value);
    }

    /// <summary>
    /// Depth-first over the visual tree, returning the first match in child order; with duplicate
    /// names the earliest one wins. Returns null on a null or empty name because the Name check
    /// fails.
    /// </summary>
    static FrameworkElement FindChild(DependencyObject parent, string childName)
    {
      int count = VisualTreeHelper.GetChildrenCount(parent);
      for (int i = 0; i < count; i++)
      {
        var child = VisualTreeHelper.GetChild(parent, i);
        var frameworkElement = child as FrameworkElement;
        if ((frameworkElement != null) && (frameworkElement.Name != null) && (frameworkElement.Name == childName))
          return frameworkElement;
        frameworkElement = FindChild(child, childName);
        if (frameworkElement != null)
          return frameworkElement;
      }
      return null;
    }

    /// <summary>
    /// Disabled or non-visible elements are skipped before the scope check, so they never use up a
    /// SingleInitialFocus scope.
    /// </summary>
    static void SetInitialFocusInternal(UIElement element)
    {
      if (!element.IsEnabled || (element.Visibility != Visibility.Visible))
        return;

      // Walks up from the element itself; only the nearest ancestor with SingleInitialFocus is
      // checked and marked, so the first element to get here takes focus and later ones in that
      // scope return.
      for (var i = (DependencyObject) element; i != null; i = VisualTreeHelper.GetParent(i))
      {
        if (GetSingleInitialFocus(i))
        {
          if (GetInitialFocusProcessed(i))
            return;
          SetInitialFocusProcessed(i, true);
          break;
        }
      }

      // For list-like controls, focus goes to the selected item's container so keyboard navigation
      // starts from the selection; otherwise the control itself is focused.
      var itemsControl = element as ItemsControl;
      if (itemsControl != null)
      {
        object selectedItem = null;
        if (itemsControl is Selector)
          selectedItem = ((Selector) itemsControl).SelectedItem;
        else if (itemsControl is TreeView)
          selectedItem = ((TreeView) itemsControl).SelectedItem;
        if (selectedItem != null)
        {
          var selectedItemContainer = (UIElement) itemsControl.ItemContainerGenerator.ContainerFromItem(selectedItem);
          if (selectedItemContainer != null)
          {
            selectedItemContainer.Focus();
            return;
          }
        }
        element.Focus();
        return;
      }

      // Only a checked radio button takes focus, so in a group the selected choice gets it; an
      // unchecked or indeterminate one does nothing.
      var radioButton = element as RadioButton;
      if (radioButton != null)
      {
        if (radioButton.IsChecked != null)
        {
          if (radioButton.IsChecked.Value)
            element.Focus();
        }
        return;
      }

      element.Focus();
    }

    /// <summary>
    /// Identifies the <see cref="FocusTriggerHelperProperty"/> attached property.
    /// </summary>
    public static readonly DependencyProperty FocusTriggerHelperProperty = DependencyProperty.RegisterAttached("FocusTriggerHelper", typeof(bool), typeof(PropertyEditorExtensions), new FrameworkPropertyMetadata(false, FocusTriggerHelperChanged));

    /// <summary>
    /// Gets the <see cref="FocusTriggerHelperProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="dependencyObject">The object for which to retrieve the current value of the <see cref="FocusTriggerHelperProperty"/> attached
    /// property.</param>
    public static bool GetFocusTriggerHelper(DependencyObject dependencyObject)
    {
      if (dependencyObject == null)
        throw new ArgumentNullException("dependencyObject");
      return (bool) dependencyObject.GetValue(FocusTriggerHelperProperty);
    }

    /// <summary>
    /// Sets the <see cref="FocusTriggerHelperProperty"/> attached property for the specified element.
    /// </summary>
    /// <param name="dependencyObject">The object to which to set the value of the <see cref="FocusTriggerHelperProperty"/> attached
    /// property.</param>
    /// <param name="value">The value to be set.</param>
    public static void SetFocusTriggerHelper(DependencyObject dependencyObject, bool value)
    {
      if (dependencyObject == null)
        throw new ArgumentNullException("dependencyObject");
      dependencyObject.SetValue(FocusTriggerHelperProperty, value);
    }

    /// <summary>
    /// Focus is set only on a change to true; to trigger it again the value has to go back to false
    /// first.
    /// </summary>
    static void FocusTriggerHelperChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var frameworkElement = d as FrameworkElement;
      if (frameworkElement == null)
        return;
      if ((e.NewValue != null) && ((bool) e.NewValue))
        frameworkElement.Focus();
    }
  }
}
