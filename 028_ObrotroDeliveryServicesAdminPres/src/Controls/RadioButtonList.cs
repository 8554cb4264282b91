using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;

using Obrotro.Console.CommonControls;
using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;


namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// Represents a list bound to an underlying <see cref="ListBox"/> that has a custom template providing a
    /// grid of <see cref="RadioButton"/> in place of default list box items.
    /// </summary>
    public class RadioButtonList : Control
    {
        #region Fields

        /// <summary>
        /// Contains the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource",
            typeof(IEnumerable),
            typeof(RadioButtonList),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Contains the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem",
            typeof(object),
            typeof(RadioButtonList),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Contains the <see cref="RadioButtonContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RadioButtonContentTemplateProperty = DependencyProperty.Register(
            "RadioButtonContentTemplate",
            typeof(DataTemplate),
            typeof(RadioButtonList),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Stays null until a template that contains a ListBox named PART_ListBox has been applied.
        /// </summary>
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register(
            "DisplayMemberPath",
            typeof(string),
            typeof(RadioButtonList),
            new UIPropertyMetadata(null));

        private ListBox listBox;

        /// <summary>
        /// Makes the theme look up a style keyed by this type. The template found there must
        /// provide PART_ListBox.
        /// </summary>
        static RadioButtonList(){
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButtonList), new FrameworkPropertyMetadata(typeof(RadioButtonList)));
        }

        #endregion Fields

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The name must match the template exactly. Any other name leaves listBox null and
            // turns off the focus handling below.
            listBox = Template.FindName("PART_ListBox", this) as ListBox;

            // listBox may be null in some test cases
            if (listBox != null)
            {
                // Prevent context menu from appearing over the radio button panel for every row whose context menu isn't
                // handled locally
                listBox.PreviewMouseRightButtonDown += (sender, args) => args.Handled = true;
            }

            // Sends access keys pressed within this control to HandleAccessKeyPressed, which
            // selects the matching row.
            AccessKeyManager.AddAccessKeyPressedHandler(this, HandleAccessKeyPressed);
        }

        /// <summary>
        /// Gets or sets the items to supply to the containing list.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(ItemsSourceProperty);
            }

            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the currently selected item in the list.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                return GetValue(SelectedItemProperty);
            }

            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the content template for the <see cref="RadioButton"/> items.
        /// </summary>
        public string DisplayMemberPath
        {
            get
            {
                return (string)GetValue(DisplayMemberPathProperty);
            }

            set
            {
                SetValue(DisplayMemberPathProperty, value);
            }
        }

        public DataTemplate RadioButtonContentTemplate

        {
            get
            {
                return (DataTemplate)GetValue(RadioButtonContentTemplateProperty);
            }

            set
            {
                SetValue(RadioButtonContentTemplateProperty, value);
            }
        }

        /// <summary>
        /// Selects and focuses the first row that holds a Label whose access key matches the
        /// pressed key, ignoring case. A label reading "_Enable" answers to E or e.
        /// </summary>
        private static void HandleAccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (String.IsNullOrEmpty(e.Key))
            {
                return;
            }

            // Only report if this listview is within the active parent window.
            var radioButtonList = sender as RadioButtonList;
            bool isActive = Window.GetWindow(radioButtonList) != null && Window.GetWindow(radioButtonList).IsActive;
            if (radioButtonList == null || !isActive)
            {
                return;
            }

            var listViewItems = VisualTreeUtils.FindVisualChildren<ListBoxItem>(radioButtonList);

            foreach (var item in listViewItems)
            {
                Label matchingLabel = null;

                foreach (var label in VisualTreeUtils.FindVisualChildren<Label>(item))
                {
                    // Plain string content is wrapped in AccessText so that its underscore marker
                    // is read the same way as real AccessText.
                    var accessText = label.Content as AccessText ?? new AccessText() { Text = label.Content.ToString() };
                    if (accessText.AccessKey.ToString(CultureInfo.InvariantCulture).Equals(e.Key, StringComparison.InvariantCultureIgnoreCase))
                    {
                        matchingLabel = label;
                        break;
                    }
                }

                if (matchingLabel != null)
                {
                    // Scoping the key to this list keeps the key from also activating other
                    // elements with the same access key.
                    e.Scope = sender;
                    item.IsSelected = true;
                    ObrotroFocusManager.Focus(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Runs only when focus enters the list and a row is already selected. Losing focus, or
        /// having no selection, leaves everything as it is.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            // To avoid the double handling when mouse down on an "Enable" radiobutton, then keyboard focus move to the item's container, it caused the selected item
            // changed as the default single listbox. Hence a hook is fixed here.

            if ((bool)e.NewValue == false || listBox == null || listBox.SelectedIndex < 0)
            {
                return;
            }

            int i;

            // select and focus the item under the mouse, if any
            for (i = 0; i <= listBox.Items.Count; i++)
            {
                // Rows whose containers have not been generated come back null and are skipped.
                var item = GetItemAtIndex(i);

                if (item != null && item.IsMouseOver)
                {
                    // The row under the mouse wins over the current selection, so a click is
                    // handled once rather than being changed again when focus moves.
                    listBox.SelectedIndex = i;
                    item.Focus();
                    return;
                }
            }

            // otherwise fall back to the selected item
            var itemAtIndex = GetItemAtIndex(listBox.SelectedIndex);
            // Nothing is focused when the selected row has no container yet.
            if (itemAtIndex != null)
            {
                itemAtIndex.Focus();
            }
        }

        /// <summary>
        /// Returns null when no container exists for the index or the container is not a
        /// ListBoxItem.
        /// </summary>
        private ListBoxItem GetItemAtIndex(int index)
        {
            return listBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
        }

        #endregion Methods
    }
}
