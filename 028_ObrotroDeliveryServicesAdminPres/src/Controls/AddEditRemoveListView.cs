/*
 * A lookless WPF control for an editable list, made of a templated list view with add, edit,
 * remove and move up/down buttons. It holds no list logic of its own. Instead it exposes
 * dependency properties for the items, the selection, item and view templates, five commands,
 * button captions and visibilities, which a control template with the named parts declared below
 * can use. The commands are ICommand values set by the caller. SelectedItem binds two-way by
 * default, so a selection made in the control reaches its bound source.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrotro.Console.CommonControls.ListControls;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// Declares the named parts a template is expected to provide. Only PART_ListView is looked up
    /// in this class.
    /// </summary>
    [TemplatePart(Name = "PART_EditButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_MoveDownButton", Type = typeof(DownArrow))]
    [TemplatePart(Name = "PART_ListView", Type = typeof(ObrotroListView))]
    [TemplatePart(Name = "PART_AddButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_RemoveButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_MoveUpButton", Type = typeof(UpArrow))]
    public class AddEditRemoveListView : Control
    {
        /// <summary>
        /// Set in OnApplyTemplate. It stays null when the template has no PART_ListView or that
        /// part is of another type, because of the as cast.
        /// </summary>
        private ObrotroListView listView;

        /// <summary>
        /// Typed as a plain IEnumerable, so any collection can be supplied. The default is null.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof (IEnumerable), typeof (AddEditRemoveListView),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// BindsTwoWayByDefault makes a binding on SelectedItem write changes back to its source
        /// without Mode=TwoWay being set in markup.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof (Object), typeof (AddEditRemoveListView),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Template for the content of each list item, null by default.
        /// </summary>
        public static readonly DependencyProperty ListItemContentTemplateProperty =
            DependencyProperty.Register("ListItemContentTemplate", typeof (DataTemplate), typeof (AddEditRemoveListView),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// A ViewBase, such as a GridView, that sets the list view's layout, null by default.
        /// </summary>
        public static readonly DependencyProperty ListViewTemplateProperty =
            DependencyProperty.Register("ListViewTemplate", typeof (ViewBase), typeof (AddEditRemoveListView),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// All five command properties default to null, so no command is attached until the caller
        /// sets one.
        /// </summary>
        public static readonly DependencyProperty AddCommandProperty =
            DependencyProperty.Register("AddCommand", typeof (ICommand), typeof (AddEditRemoveListView), new PropertyMetadata(null));

        /// <summary>
        /// The default caption is read from the string resources once, when this static field is
        /// initialised. A later change of culture does not change this default.
        /// </summary>
        public static readonly DependencyProperty AddCommandTextProperty =
            DependencyProperty.Register("AddCommandText", typeof (String), typeof (AddEditRemoveListView), new PropertyMetadata(Properties.Resources.AddEditRemoveList_Add));

        /// <summary>
        /// All four visibility properties default to Visible, so a caller only sets one to hide a
        /// button.
        /// </summary>
        public static readonly DependencyProperty AddButtonVisibilityProperty =
            DependencyProperty.Register("AddButtonVisibility", typeof(Visibility), typeof(AddEditRemoveListView), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty EditCommandProperty =
            DependencyProperty.Register("EditCommand", typeof (ICommand), typeof (AddEditRemoveListView), new PropertyMetadata(null));

        public static readonly DependencyProperty EditCommandTextProperty =
            DependencyProperty.Register("EditCommandText", typeof (String), typeof (AddEditRemoveListView), new PropertyMetadata(Properties.Resources.AddEditRemoveList_Edit));

        public static readonly DependencyProperty EditButtonVisibilityProperty =
            DependencyProperty.Register("EditButtonVisibility", typeof(Visibility), typeof(AddEditRemoveListView), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty RemoveCommandProperty =
            DependencyProperty.Register("RemoveCommand", typeof (ICommand), typeof (AddEditRemoveListView), new PropertyMetadata(null));

        public static readonly DependencyProperty RemoveCommandTextProperty =
            DependencyProperty.Register("RemoveCommandText", typeof (String), typeof (AddEditRemoveListView), new PropertyMetadata(Properties.Resources.AddEditRemoveList_Remove));

        public static readonly DependencyProperty RemoveButtonVisibilityProperty =
            DependencyProperty.Register("RemoveButtonVisibility", typeof(Visibility), typeof(AddEditRemoveListView), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty MoveUpCommandProperty =
            DependencyProperty.Register("MoveUpCommand", typeof(ICommand), typeof(AddEditRemoveListView), new PropertyMetadata(null));

        public static readonly DependencyProperty MoveDownCommandProperty =
            DependencyProperty.Register("MoveDownCommand", typeof(ICommand), typeof(AddEditRemoveListView), new PropertyMetadata(null));

        /// <summary>
        /// A single visibility property for the move commands, where add, edit and remove each have
        /// their own. The move commands also have no caption property.
        /// </summary>
        public static readonly DependencyProperty UpDownButtonVisibilityProperty =
            DependencyProperty.Register("UpDownButtonVisibility", typeof(Visibility), typeof(AddEditRemoveListView), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Overrides the default style key, so the control takes its style from theme resources
        /// keyed to this type rather than to Control.
        /// </summary>
        static AddEditRemoveListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AddEditRemoveListView), new FrameworkPropertyMetadata(typeof(AddEditRemoveListView)));
        }

        /// <summary>
        /// Runs each time a template is applied, so the cached list view reference follows the
        /// current template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // FindName searches the template's name scope, with this control as the templated
            // parent.
            this.listView = Template.FindName("PART_ListView", this) as ObrotroListView;
        }

        /// <summary>
        /// CLR wrapper over the dependency property. XAML bindings call SetValue directly, so logic
        /// added to these setters would be bypassed.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get 
            { 
                // The cast matches the type the property was registered with.
                return (IEnumerable)GetValue(ItemsSourceProperty); 
            }
            set 
            { 
                SetValue(ItemsSourceProperty, value); 
            }
        }

        public Object SelectedItem
        {
            get
            {
                // Returned without a cast, since the property accepts any object.
                return GetValue(SelectedItemProperty);
            }
            set 
            { 
                SetValue(SelectedItemProperty, value);
            }
        }

        public DataTemplate ListItemContentTemplate
        {
            get 
            { 
                // Returns null until a template is set, because of the registered default.
                return (DataTemplate)GetValue(ListItemContentTemplateProperty); 
            }
            set 
            { 
                SetValue(ListItemContentTemplateProperty, value); 
            }
        }

        public ViewBase ListViewTemplate
        {
            get
            {
                // Returns null until a view is set.
                return (ViewBase)GetValue(ListViewTemplateProperty);
            }
            set
            {
                SetValue(ListViewTemplateProperty, value);
            }
        }

        public ICommand AddCommand
        {
            get
            {
                // Returns null until the caller sets a command.
                return (ICommand)GetValue(AddCommandProperty);
            }
            set
            {
                SetValue(AddCommandProperty, value);
            }
        }

        public String AddCommandText
        {
            get
            {
                // Returns the resource caption until a value is set.
                return (String)GetValue(AddCommandTextProperty);
            }
            set
            {
                SetValue(AddCommandTextProperty, value);
            }
        }

        public Visibility AddButtonVisibility
        {
            get
            {
                // Unboxes the stored enum value, which defaults to Visible.
                return (Visibility)GetValue(AddButtonVisibilityProperty);
            }
            set 
            { 
                SetValue(AddButtonVisibilityProperty, value); 
            }
        }

        public ICommand EditCommand
        {
            get
            {
                // Returns null until the caller sets a command.
                return (ICommand)GetValue(EditCommandProperty);
            }
            set
            {
                SetValue(EditCommandProperty, value);
            }
        }

        public String EditCommandText
        {
            get
            {
                // Returns the resource caption until a value is set.
                return (String)GetValue(EditCommandTextProperty);
            }
            set
            {
                SetValue(EditCommandTextProperty, value);
            }
        }

        public Visibility EditButtonVisibility
        {
            get
            {
                // Unboxes the stored enum value, which defaults to Visible.
                return (Visibility)GetValue(EditButtonVisibilityProperty);
            }
            set
            {
                SetValue(EditButtonVisibilityProperty, value);
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                // Returns null until the caller sets a command.
                return (ICommand)GetValue(RemoveCommandProperty);
            }
            set
            {
                SetValue(RemoveCommandProperty, value);
            }
        }

        public String RemoveCommandText
        {
            get
            {
                // Returns the resource caption until a value is set.
                return (String)GetValue(RemoveCommandTextProperty);
            }
            set
            {
                SetValue(RemoveCommandTextProperty, value);
            }
        }

        public Visibility RemoveButtonVisibility
        {
            get
            {
                // Unboxes the stored enum value, which defaults to Visible.
                return (Visibility)GetValue(RemoveButtonVisibilityProperty);
            }
            set
            {
                SetValue(RemoveButtonVisibilityProperty, value);
            }
        }

        public ICommand MoveUpCommand
        {
            get
            {
                // Returns null until the caller sets a command.
                return (ICommand)GetValue(MoveUpCommandProperty);
            }
            set
            {
                SetValue(MoveUpCommandProperty, value);
            }
        }

        public ICommand MoveDownCommand
        {
            get
            {
                // Returns null until the caller sets a command.
                return (ICommand)GetValue(MoveDownCommandProperty);
            }
            set
            {
                SetValue(MoveDownCommandProperty, value);
            }
        }

        public Visibility UpDownButtonVisibility
        {
            get
            {
                // Unboxes the shared visibility of both move buttons, which defaults to Visible.
                return (Visibility)GetValue(UpDownButtonVisibilityProperty);
            }
            set
            {
                SetValue(UpDownButtonVisibilityProperty, value);
            }
        }
    }
}
