namespace Obrotro.GroupPolicy.Schema
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// The edit view for a SoC multistring setting editor.
    /// </summary>
    public partial class SimpleMultiStringEdit : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the SimpleMultiStringEdit class.
        /// </summary>
        /// <param name="viewModel">The SimpleMultiStringViewModel to be bound to the Edit View.</param>
        public SimpleMultiStringEdit(SimpleMultiStringViewModel viewModel)
        {
            this.InitializeComponent();
            // Kept in a field as well so the event handlers can run commands without casting
            // DataContext.
            this.DataContext = this.ViewModel = viewModel;
        }

        /// <summary>
        /// Gets or sets the SimpleMultiStringViewModel to be bound to the Edit View.
        /// </summary>
        private SimpleMultiStringViewModel ViewModel { get; set; }

        /// <summary>
        /// Event handler for the TextBox.Loaded event (which is named "TextBox_Loaded" in XAML).
        /// </summary>
        /// <param name="sender">The TextBox</param>
        /// <param name="e">The RoutedEventArgs</param>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            // Selecting the whole text lets typing replace the old value straight away.
            textbox.SelectAll();
            textbox.Focus();
        }

        /// <summary>
        /// Event handler for the ListBox.SelectionChanged event (which is named "ListBox_SelectionChanged" in XAML).
        /// </summary>
        /// <param name="sender">The ListBox</param>
        /// <param name="e">The SelectionChangedEventArgs</param>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item is scrolled into view; an empty AddedItems means the
            // selection was cleared.
            if (e.AddedItems.Count > 0)
            {
                this.StringItemListBox.ScrollIntoView(e.AddedItems[0]);
            }
        }

        /// <summary>
        /// Event handler for the TextBox.KeyDown event (which is named "TextBox_KeyDown" in XAML).
        /// </summary>
        /// <param name="sender">The TextBox</param>
        /// <param name="e">The KeyEventArgs</param>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textbox = (TextBox)sender;

            // Enter accepts the edit and Escape cancels it; Handled stops the key from reaching
            // the ListBox.
            if (e.Key == Key.Return)
            {
                // Tag is bound to the row's StringItem, so the command gets the item being edited.
                this.ViewModel.AcceptEditCommand.Execute(textbox.Tag);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                this.ViewModel.CancelEditCommand.Execute(textbox.Tag);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Event handler for the EditContainer.IsVisibleChanged event (which is named "EditContainer_IsVisibleChanged" in XAML).
        /// </summary>
        /// <param name="sender">The EditContainer</param>
        /// <param name="e">The RoutedEventArgs</param>
        private void EditContainer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UIElement editContainer = (UIElement)sender;

            // Focus is wanted only when the editor appears, not when it is hidden.
            if (editContainer.IsVisible == true)
            {
                UIElement editTextBox = (UIElement)LogicalTreeHelper.FindLogicalNode(editContainer, "EditTextBox");

                if (editTextBox != null)
                {
                    // Deferred to Loaded priority because the box cannot take focus until layout
                    // has made it visible.
                    this.Dispatcher.BeginInvoke(
                        delegate ()
                        {
                            editTextBox.Focus();
                        },
                        DispatcherPriority.Loaded);
                }
            }
        }

        /// <summary>
        /// Event handler for the EditContainer.LostFocus event (which is named "EditContainer_LostFocus" in XAML).
        /// </summary>
        /// <param name="sender">The EditContainer</param>
        /// <param name="e">The RoutedEventArgs</param>
        private void EditContainer_LostFocus(object sender, RoutedEventArgs e)
        {
            UIElement editContainer = (UIElement)sender;

            // LostFocus bubbles up from the TextBox; the edit is cancelled only when focus has
            // left the whole container.
            if (!editContainer.IsKeyboardFocusWithin)
            {
                // Cancels using the selected item, which is assumed to be the row being edited.
                this.ViewModel.CancelEditCommand.Execute(this.ViewModel.SelectedItem);
            }
        }
    }
}
