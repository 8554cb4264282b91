/*
 * A WPF list box that hands its check-state work to a ListSupport helper, which it creates in its
 * constructor and passes itself to. The CheckedItems and IsHeaderChecked change callbacks and
 * item-source changes are forwarded to that helper. A Space press or a left click on an item
 * toggles the checked state of the current selection through a static ListSupport method. Gaining
 * keyboard focus selects and focuses an item container, so keyboard work starts on an item rather
 * than on the list box itself.
 */
namespace Obrotro.Console.CommonControls.ListControls
{
    using System;
    using System.Collections;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// List box control supporting the "Check All" feature as well as
    /// setting the keyboard focus to a clicked item.
    /// </summary>
    public class ObrotroListBox : ListBox, IObrotroListControl
    {
        /// <summary>
        /// Created once per instance in the constructor; the property callbacks reach it through
        /// the control instance, so they depend on the constructor having run.
        /// </summary>
        private readonly ListSupport _listSupport;

        /// <summary>
        /// Registered as attached, but the change callback throws unless the target is a
        /// ObrotroListBox, so setting it on any other element fails.
        /// </summary>
        public static readonly DependencyProperty CheckedItemsProperty = DependencyProperty.RegisterAttached(
            "CheckedItems",
            typeof(IList),
            typeof(ObrotroListBox),
            new PropertyMetadata(null, (d, e) =>
            {
                var listControl = d as ObrotroListBox;
                if (listControl == null)
                {
                    throw new ArgumentException("d has to be of type ObrotroListBox", "d");
                }

                listControl._listSupport.OnCheckedItemsCollectionChanged(e);
            }));

        /// <summary>
        /// Nullable bool with a default of false; like CheckedItems, its change callback throws for
        /// any element that is not an ObrotroListBox, then notifies the helper.
        /// </summary>
        public static readonly DependencyProperty IsHeaderCheckedProperty = DependencyProperty.RegisterAttached(
            "IsHeaderChecked",
            typeof(bool?),
            typeof(ObrotroListBox),
            new PropertyMetadata(false, (d, e) =>
            {
                var listControl = d as ObrotroListBox;
                if (listControl == null)
                {
                    throw new ArgumentException("d has to be of type ObrotroListBox", "d");
                }

                listControl._listSupport.OnHeaderCheckedChanged();
            }));

        /// <summary>
        /// Plain, non-attached property with no change callback; the code shown here never reads
        /// it.
        /// </summary>
        public static readonly DependencyProperty NoItemsPlaceholderProperty = DependencyProperty.Register(
            "NoItemsPlaceholder",
            typeof(string),
            typeof(ObrotroListBox),
            new UIPropertyMetadata(null));

        public ObrotroListBox()
        {
            this._listSupport = new ListSupport(this);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            var key = e.Key;
            if (key == Key.Space)
            {
                // Only an unmodified Space toggles; Shift+Space or Ctrl+Space fall through to the
                // base ListBox handling.
                if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                {
                    ListSupport.ToggleSelectedItemsCheckedState(this.SelectedItems);
                    e.Handled = true;
                }
            }

            // Skipping the base call once the event is handled keeps the base ListBox from also
            // acting on the same Space press.
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Explicit interface members expose the inherited Items and SelectedItems to code that
        /// only knows IObrotroListControl.
        /// </summary>
        ItemCollection IObrotroListControl.Items
        {
            get { return Items; }
        }

        IList IObrotroListControl.SelectedItems
        {
            get { return SelectedItems; }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Need to be settable via XAML")]
        public IList CheckedItems
        {
            get { return (IList)this.GetValue(CheckedItemsProperty); }
            set { this.SetValue(CheckedItemsProperty, value); }
        }

        public bool? IsHeaderChecked
        {
            get { return (bool?)this.GetValue(IsHeaderCheckedProperty); }
            set { this.SetValue(IsHeaderCheckedProperty, value); }
        }

        public string NoItemsPlaceholder 
        { 
            get { return (string)this.GetValue(NoItemsPlaceholderProperty); }
            set { this.SetValue(NoItemsPlaceholderProperty, value); } 
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // The helper sees the change before the base class processes the new source.
            this._listSupport.OnItemsSourceChangedWorker(oldValue, newValue);

            base.OnItemsSourceChanged(oldValue, newValue);
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            // The focus within us: Focus the selected item or the first item if no item is selected
            if ((bool) e.NewValue)
            {
                // With nothing selected, SelectedIndex is -1, so index 0 is chosen and then
                // selected; for example, a fresh list reached by Tab selects its first item.
                var selectedIndex = SelectedIndex >= 0 ? SelectedIndex : 0;

                SelectedIndex = selectedIndex;
                var item = GetItemAtIndex(selectedIndex);
                // The container can be null when none has been generated for that index, in which
                // case only the selection changes.
                if (item != null)
                {
                    item.Focus();
                }
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            if (SetFocusToClickedItem())
            {
                // Item had focus set, this means
                // we have to avoid focus shifting from the item to the listbox which 
                // can happen since the mouse has been pressed automatically focusing the clicked item.
                ListSupport.ToggleSelectedItemsCheckedState(this.SelectedItems);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Scans the item containers for the one under the mouse, selects its index and focuses it.
        /// Returns false when the click is not over any generated item, which leaves the event to
        /// the base ListBox.
        /// </summary>
        private bool SetFocusToClickedItem()
        {
            for (var index = 0; index <= Items.Count; index++)
            {
                var item = GetItemAtIndex(index);
                if (item != null && item.IsMouseOver)
                {
                    SelectedIndex = index;
                    item.Focus();
                    return true;
                }
            }

            return false;
        }

        private ListBoxItem GetItemAtIndex(int index)
        {
            // Returns null when no container exists for the index or when the container is not a
            // ListBoxItem.
            return ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
        }
    }
}
