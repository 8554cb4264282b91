using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// This control fuction is similar to checkedlistbox in WinForm
    /// </summary>
    public class CheckBoxList : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// The name of the templates which include element in xaml
        /// </summary>
        private const string elementListBox = "PART_ListBox";
        /// <summary>
        /// The list box taken from the template
        /// </summary>
        private ListBox listBox = null;

        /// <summary>
        /// The item source of the element
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
            "ItemsSource",
            typeof(IEnumerable),
            typeof(CheckBoxList),
            new UIPropertyMetadata(null));

        /// <summary>
        /// The selected item of the element
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(
            "SelectedItem",
            typeof(object),
            typeof(CheckBoxList),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The selected items of the element
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(
            "SelectedItems",
            typeof(IList),
            typeof(CheckBoxList),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The data tamplate of the element
        /// </summary>
        public static readonly DependencyProperty CheckBoxContentTemplateProperty =
            DependencyProperty.Register(
            "CheckBoxContentTemplate",
            typeof(DataTemplate),
            typeof(CheckBoxList),
            new UIPropertyMetadata(null));
        
        /// <summary>
        /// The label for the checkbox
        /// </summary>
        public static readonly DependencyProperty CheckBoxLabelProperty =
            DependencyProperty.Register(
            "CheckBoxLabel",
            typeof(string),
            typeof(CheckBoxList),
            new UIPropertyMetadata(null));

        /// <summary>
        /// The initialization for the control
        /// </summary>
        static CheckBoxList()
        {
            // Without this override WPF looks up Control's default style, so this control would
            // get no template and PART_ListBox would never be found.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(CheckBoxList),
                new FrameworkPropertyMetadata(typeof(CheckBoxList)));
        }

        /// <summary>
        /// The initialization function when create the control
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // OnApplyTemplate can run again when the template is replaced. The old list box is
            // unhooked first so it stops writing into this control and no longer holds a reference
            // to it.
            if (listBox != null)
            {
                listBox.SelectionChanged -= OnListBoxSelectionChanged;
            }
            // If the template has no ListBox named PART_ListBox, the result is null and the
            // control never reports a selection.
            listBox = Template.FindName(elementListBox, this) as ListBox;
            if (listBox != null)
            {
                listBox.SelectionChanged += OnListBoxSelectionChanged;
            }
        }

        /// <summary>
        /// Do the query when the list is changing
        /// </summary>
        /// <param name="sender">the one who send the message</param>
        /// <param name="e">the parameters for the event</param>
        private void OnListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This handler is only attached to the current template's list box, so listBox is not
            // null here.
            SelectedItem = listBox.SelectedItem;
            // The list box's own SelectedItems collection is assigned, so listeners get that
            // collection and not a copy. When the same instance is assigned again, the dependency
            // property sees no change, which is why PropertyChanged is raised below.
            SelectedItems = listBox.SelectedItems;
            if (PropertyChanged != null)
            {
                // Both events are raised only after both values are stored, so a listener reading
                // either property sees the new selection.
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedItem"));
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedItems"));
            }
        }

        #region Properties

        /// <summary>
        /// The item source property
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The selected item property
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// The selected items property
        /// </summary>
        public IList SelectedItems
        {
            // This stays null until the first selection change, unless a binding supplies a list.
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// The data template property
        /// </summary>
        public DataTemplate CheckBoxContentTemplate
        {
            get { return (DataTemplate)GetValue(CheckBoxContentTemplateProperty); }
            set { SetValue(CheckBoxContentTemplateProperty, value); }
        }

        /// <summary>
        /// The label for the checkbox property
        /// </summary>
        public string CheckBoxLabel
        {
            get { return (string)GetValue(CheckBoxLabelProperty); }
            set { SetValue(CheckBoxLabelProperty, value); }
        }
        #endregion
        /// <summary>
        /// The event handler for the property change
        /// </summary>
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
