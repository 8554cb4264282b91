using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Key = System.Windows.Input.Key;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// A text box with an optional ellipses button inside a GridView cell. Up, Down and Return move
    /// focus to the same part of the same column in the neighbouring row.
    /// </summary>
    public class ListViewInlineEditControl : Control
    {
        #region Fields and Properites
        
        // Using a DependencyProperty as the backing store for Text.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ListViewInlineEditControl), new FrameworkPropertyMetadata { DefaultValue = string.Empty, BindsTwoWayByDefault = true, DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

        // Using a DependencyProperty as the backing store for Command.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ListViewInlineEditControl), new UIPropertyMetadata { DefaultValue = null });

        // Using a DependencyProperty as the backing store for HelpText.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HelpTextProperty = DependencyProperty.Register("HelpText", typeof(string), typeof(ListViewInlineEditControl), new UIPropertyMetadata(null));

        // Using a DependencyProperty as the backing store for ShowEllipses.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShowEllipsesProperty = DependencyProperty.Register("ShowEllipses", typeof(bool), typeof(ListViewInlineEditControl), new UIPropertyMetadata(false));


        /// <summary>
        /// Binds two-way by default and updates the source on every keystroke.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public string HelpText
        {
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }

        public bool ShowEllipses
        {
            get { return (bool)GetValue(ShowEllipsesProperty); }
            set { SetValue(ShowEllipsesProperty, value); }
        } 

        #endregion

        private TextBox _textBox;
        private Button _ellipsesButton;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both template parts are optional. A missing part stays null, and its key handlers
            // are never attached.
            _textBox = Template.FindName("PART_TextBox", this) as TextBox;
            _ellipsesButton = Template.FindName("PART_EllipsesButton", this) as Button;

            if (_textBox != null)
            {
                _textBox.PreviewMouseDown += textBox_PreviewMouseDown;
                _textBox.PreviewKeyDown += textBox_PreviewKeyDown;
            }
            if (_ellipsesButton != null)
            {
                _ellipsesButton.PreviewKeyDown += ellipsesButton_PreviewKeyDown;
            }
        }

        #region Event Handling
        // this is here to prevent the selection from changing the item's selection when this control is used
        private void textBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // bind the MouseDown event to the Control otherwise this won't work
            RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton)
                           {
                               RoutedEvent = MouseDownEvent
                           });
        }

        private void textBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return acts like Down. Right and any other key go to the text box unhandled.
            switch (e.Key)
            {

                case Key.Up:
                    // The key is marked handled only when focus actually moved, so at the first or
                    // last row the text box keeps it.
                    e.Handled = MoveFocus(FocusNavigationDirection.Up, Field.TextBox);
                    break;
                case Key.Return:
                case Key.Down:
                    e.Handled = MoveFocus(FocusNavigationDirection.Down, Field.TextBox);
                    break;
                case Key.Right:
                    break;

            }
        }

        /// <summary>
        /// There is no Return case, so Return still reaches the button.
        /// </summary>
        private void ellipsesButton_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {

                case Key.Up:
                    e.Handled = MoveFocus(FocusNavigationDirection.Up, Field.Button);
                    break;
                case Key.Down:
                    e.Handled = MoveFocus(FocusNavigationDirection.Down, Field.Button);
                    break;
                case Key.Right:
                    break;

            }
        }
        #endregion
        #region focus control
        /// <summary>
        /// Returns true only when focus moved. Every failed lookup returns false and leaves the key
        /// unhandled.
        /// </summary>
        private bool MoveFocus(FocusNavigationDirection direction, Field field)
        {
            // find the control up/down at the same column
            var item = PredictFocus(direction) as ListViewItem;
            if (item == null)
            {
                return false;
            }
            var columnIndex = this.GetColumnIndexInListView();
            // -1 means this control's column could not be found.
            if (columnIndex == -1)
            {
                return false;
            }

            // find the same column within that row
            var rowPresenter = item.FindVisualChild<GridViewRowPresenter>();
            if (rowPresenter == null)
            {
                return false;
            }

            // find the cell in the same column
            var gridViewColumn = VisualTreeHelper.GetChild(rowPresenter, columnIndex);
            // Assumes the row presenter's visual children are its cells in column order.
            if (gridViewColumn == null)
            {
                return false;
            }

            // now that we have the column, find the inline edit control within it
            var control = gridViewColumn.FindVisualChild<ListViewInlineEditControl>();
            if (control == null)
            {
                return false;
            }

            // make sure that the new control is selected
            if (!item.IsSelected)
            {
                // de-select the current one
                var listViewItem = this.FindVisualParent<ListViewItem>();
                // Deselects the row hosting this control so the selection follows focus into the
                // target row.
                if (listViewItem != null)
                {
                    listViewItem.IsSelected = false;
                }
                // select the new one
                item.IsSelected = true;
            }

            // now focus the same field within it
            control.FocusField(field);

            return true;
        }

        /// <summary>
        /// Called on the target row's control, so it focuses that row's parts.
        /// </summary>
        private void FocusField(Field field)
        {
            switch (field)
            {
                case Field.TextBox:
                    _textBox.Focus();
                    break;
                case Field.Button:
                    _ellipsesButton.Focus();
                    break;
                default:
                    // Only the two Field values are supported.
                    throw new System.ArgumentOutOfRangeException("field");
            }
        }

        /// <summary>
        /// Records which part had focus, so Up from an ellipses button lands on the button in the
        /// next row.
        /// </summary>
        private enum Field
        {
            TextBox,
            Button
        }
        #endregion
    }
}
