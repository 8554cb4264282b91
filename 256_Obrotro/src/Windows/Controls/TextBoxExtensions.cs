using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Obrotro.Windows.Controls
{
    /// <summary>
    /// Allows Textboxes to have special behavior bound to them.
    /// </summary>
    public static class TextBoxExtensions
    {
        /// <summary>
        /// Identifies the <see cref="SelectTextOnFocusProperty"/> attached property.
        /// </summary>
        public static readonly DependencyProperty SelectTextOnFocusProperty =
            DependencyProperty.RegisterAttached("SelectTextOnFocus",
            typeof(bool), typeof(TextBoxExtensions),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, OnSelectTextOnFocusChanged));

        /// <summary>
        /// Gets the value of the attached "SelectTextOnFocus" property of a control.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to get the attached property on.</param>
        /// <returns>The value of the attached property.</returns>
        public static bool GetSelectTextOnFocus(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(SelectTextOnFocusProperty);
        }

        /// <summary>
        /// Sets the value of the attached "SelectTextOnFocus" property of a control.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject instance to set the attached property on.</param>
        /// <param name="value">The new value of the attached property.</param>
        public static void SetSelectTextOnFocus(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(SelectTextOnFocusProperty, value);
        }

        /// <summary>
        /// Called when the attached property "SelectTextOnFocus" changed for a particular DependencyObject.
        /// </summary>
        /// <param name="d">The DependencyObject instance that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnSelectTextOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxBase textbox = d as TextBoxBase;
            if (textbox == null)
            {
                return;
            }

            // A null or non-bool value is treated as false and unhooks the handlers. Unhooking
            // when nothing was hooked is harmless.
            if ((e.NewValue as bool?).GetValueOrDefault(false))
            {
                textbox.GotKeyboardFocus += OnKeyboardFocusSelectText;
                // A click on an unfocused box would otherwise place the caret and clear the
                // selection made on focus. Focusing the box and swallowing the click keeps all the
                // text selected.
                textbox.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
            }
            else
            {
                textbox.GotKeyboardFocus -= OnKeyboardFocusSelectText;
                textbox.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;
            }
        }

        private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is usually a part inside the template, so this walks up to the owning
            // text box.
            DependencyObject originalSender = GetParentFromVisualTree(e.OriginalSource);

            if (originalSender == null)
            {
                return;
            }

            TextBoxBase textBox = (TextBoxBase)originalSender;

            // Once the box already has focus, clicks pass through normally, so the user can place
            // the caret.
            if (!textBox.IsKeyboardFocusWithin)
            {
                textBox.Focus();
                e.Handled = true;
            }
        }

        private static DependencyObject GetParentFromVisualTree(object source)
        {
            DependencyObject parent = source as UIElement;

            // Non-UIElement sources, such as text content elements, give null, and the click is
            // left alone.
            while (parent != null && !(parent is TextBoxBase))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent;
        }

        private static void OnKeyboardFocusSelectText(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Only a focus change that originates on the text box itself selects the text. Focus
            // arriving at an inner element does not.
            TextBoxBase originalSender = e.OriginalSource as TextBoxBase;

            if (originalSender != null)
            {
                originalSender.SelectAll();
            }
        }
    }
}
