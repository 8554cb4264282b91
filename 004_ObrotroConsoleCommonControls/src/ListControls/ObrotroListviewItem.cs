/*
 * List view item that records whether its data context is a group header. When it is, the Right
 * key expands that header and the Left key collapses it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrotro.Console.CommonControls.ListControls
{
    public class ObrotroListViewItem : ListViewItem
    {
        private IGroupHeader _groupHeader;

        /// <summary>
        /// Exposed as a dependency property, defaulting to false, so styles and triggers can react
        /// to header rows.
        /// </summary>
        public static readonly DependencyProperty IsGroupHeaderProperty = DependencyProperty.Register
            (
                "IsGroupHeader",
                typeof(bool),
                typeof(ObrotroListViewItem),
                new UIPropertyMetadata(false)
            );

        static ObrotroListViewItem()
        {
            // Makes the control look up a default style keyed to this type rather than to
            // ListViewItem.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObrotroListViewItem), new FrameworkPropertyMetadata(typeof(ObrotroListViewItem)));
        }

        public ObrotroListViewItem()
        {
            DataContextChanged += ObrotroListViewItemDataContextChanged;
        }

        void ObrotroListViewItemDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both the field and the flag are recomputed on every data context change, so they
            // always describe the current data item.
            _groupHeader = e.NewValue as IGroupHeader;
            IsGroupHeader = _groupHeader != null;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Items that are not headers get no key handling from this override.
            if (!IsGroupHeader)
            {
                return;
            }
            if (e.Key == Key.Right)
            {
                _groupHeader.IsExpanded = true;
                // Marking the key handled stops it from routing further once it has been used to
                // expand or collapse.
                e.Handled = true;
            }
            if (e.Key == Key.Left)
            {
                _groupHeader.IsExpanded = false;
                e.Handled = true;
            }
        }

        public bool IsGroupHeader
        {
            get
            {
                return (bool)GetValue(IsGroupHeaderProperty);
            }
            set
            {
                SetValue(IsGroupHeaderProperty, value);
            }
        }
    }
}
