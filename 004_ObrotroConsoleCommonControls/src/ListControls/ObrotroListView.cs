/*
 * Extends a WPF ListView with item check boxes, a double-click command, keyboard focus handling,
 * column-header sorting and filtering driven by group headers. Changes to selected items, checked
 * items, the header check box and the items source are passed to a ListSupport instance. Sorting
 * starts when Sortable becomes true. From then on, header button clicks set a ColumnSortDirection
 * attached value on each GridViewColumn, and headers marked with PropagateColumnProperties copy
 * that value onto themselves. A sort goes to SortCommand as SortCriteria or, with no command, is
 * applied to the default ListCollectionView as a CustomSort plus a ListViewFilter. Item collection
 * changes reapply the local sort and track IGroupHeader items, whose ExpandedChanged rebuilds that
 * filter.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using Obrotro.Console.Common;

namespace Obrotro.Console.CommonControls.ListControls
{
    /// <summary>
    /// ListView that has CheckBoxes, Sorting, GroupHeaders
    /// </summary>
    public class ObrotroListView : ListView, IObrotroListControl
    {
        #region Fields
        /// <summary>
        /// Created once in the constructor with this list as argument. Every property callback
        /// below dereferences it, along with OnItemsSourceChanged.
        /// </summary>
        readonly ListSupport _listSupport;

        // Stores all of the group headers to have listeners to the expanded event
        HashSet<IGroupHeader> _groups;
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Dependency Property for the selected Items in this list
        /// </summary>
        public static readonly DependencyProperty BoundSelectItemsProperty =
        DependencyProperty.RegisterAttached("BoundSelectedItems",
                                                typeof(IList),
                                                typeof(ObrotroListView),
                                                new FrameworkPropertyMetadata(null, (d, e) =>
                                                {
                                                    // The properties are registered as attached, but the
                                                    // callbacks accept only a ObrotroListView and throw
                                                    // for any other owner.
                                                    ObrotroListView list = d as ObrotroListView;
                                                    if (list == null)
                                                        throw new ArgumentException("d has to be of type ObrotroListView", "d");

                                                    // Hands the change arguments, which carry the old
                                                    // and the new IList, to ListSupport.
                                                    list._listSupport.OnSelectedItemChanged(e);
                                                }));

        /// <summary>
        /// Dependency Property for the checked Items in this list
        /// </summary>
        public static readonly DependencyProperty CheckedItemsProperty =
        DependencyProperty.RegisterAttached("CheckedItems",
                                                typeof(IList),
                                                typeof(ObrotroListView),
                                                new PropertyMetadata(null, (d, e) =>
                                                {
                                                    ObrotroListView list = d as ObrotroListView;
                                                    if (list == null)
                                                        throw new ArgumentException("d has to be of type ObrotroListView", "d");

                                                    // The checked-items list is forwarded to ListSupport
                                                    // in the same way as the selected-items list.
                                                    list._listSupport.OnCheckedItemsCollectionChanged(e);
                                                }));

        /// <summary>
        /// Dependency Property for the checkedstate of the ColumnHeader
        /// </summary>
        public static readonly DependencyProperty IsHeaderCheckedProperty =
        DependencyProperty.RegisterAttached("IsHeaderChecked",
                                                typeof(bool?),
                                                typeof(ObrotroListView),
                                                new PropertyMetadata(false, (d, e) =>
                                                {
                                                    ObrotroListView list = d as ObrotroListView;
                                                    if (list == null)
                                                        throw new ArgumentException("d has to be of type ObrotroListView", "d");

                                                    // No arguments are passed on; the new value can be
                                                    // read back through IsHeaderChecked.
                                                    list._listSupport.OnHeaderCheckedChanged();
                                                }));

        /// <summary>
        /// Dependency Property for the Listitem doubleclick command
        /// </summary>
        public static readonly DependencyProperty ListItemDoubleClickCommandProperty =
            DependencyProperty.Register("ListItemDoubleClickCommand",
                                            typeof(ICommand),
                                            typeof(ObrotroListView),
                                            new UIPropertyMetadata(null));

        /// <summary>
        /// Dependency Property for the visibility of the ListViews ColumnHeader
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderVisibilityProperty =
            DependencyProperty.Register("ColumnHeaderVisibility",
                                        typeof(Visibility), 
                                        typeof(ObrotroListView),
                                        new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Dependency Property Sortable
        /// </summary>
        public static readonly DependencyProperty SortableProperty =
            DependencyProperty.Register("Sortable",
                                        typeof(bool),
                                        typeof(ObrotroListView),
                                        new UIPropertyMetadata(false, (o, args) =>
                                                                            {
                                                                                // A direct cast is enough here, because the property
                                                                                // is registered for ObrotroListView only.
                                                                                ObrotroListView list = (ObrotroListView)o;
                                                                                // NewValue can be unboxed directly because the
                                                                                // property type is bool.
                                                                                list.SortableChanged((bool)args.NewValue);
                                                                            }));

        /// <summary>
        /// Column Attached Property for the <see cref="ListSortDirection"/>
        /// </summary>
        public static readonly DependencyProperty ColumnSortDirectionProperty =
            DependencyProperty.RegisterAttached("ColumnSortDirection",
                                                    typeof(ListSortDirection?),
                                                    typeof(ObrotroListView),
                                                    new UIPropertyMetadata(null));

        /// <summary>
        /// Dependency Property for the Command that should be used for Sorting
        /// </summary>
        public static readonly DependencyProperty SortCommandProperty =
            DependencyProperty.Register("SortCommand",
                                        typeof(ICommand),
                                        typeof (ObrotroListView),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Dependency Property for the Property on which the columns should be sorted
        /// </summary>
        public static readonly DependencyProperty SortByPropertyNameProperty =
            DependencyProperty.RegisterAttached("SortByPropertyName",
                                        typeof(string),
                                        typeof(ObrotroListView),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// DependencyProperty for the type of the object inside the ListView
        /// </summary>
        public static readonly DependencyProperty SortableTypeProperty =
            DependencyProperty.Register("SortableType",
                                        typeof(Type),
                                        typeof(ObrotroListView),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Dependency Property argument for propagating Column Properties to GridViewHeader
        /// </summary>
        public static readonly DependencyProperty PropagateColumnPropertiesProperty =
DependencyProperty.RegisterAttached("PropagateColumnProperties",
                                        typeof(bool),
                                        typeof(ObrotroListView),
                                        new UIPropertyMetadata(false, AttachListener));

        /// <summary>
        /// Dependency Property for the StatusBar for the ListView
        /// </summary>
        public static readonly DependencyProperty StatusBarProperty =
            DependencyProperty.Register("StatusBar",
                                        typeof(object),
                                        typeof(ObrotroListView),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Dependency Property for the ShowStatusBar for the ListView
        /// </summary>
        public static readonly DependencyProperty ShowStatusBarProperty =
            DependencyProperty.Register("ShowStatusBar",
                                        typeof(bool),
                                        typeof(ObrotroListView),
                                        new UIPropertyMetadata(false));
        #endregion Dependency Properties

        #region Ctor
        /// <summary>
        /// Constructor
        /// </summary>
        public ObrotroListView()
        {
            // Created before sorting starts so that group headers added through collection changes
            // have a set to go into.
            _groups = new HashSet<IGroupHeader>();
            // An empty value makes GetGroupingProperty fall back to DefaultGroupingProperty until
            // ApplySort records a property.
            _currentProperty = "";

            this._listSupport = new ListSupport(this);
            // Walks from the clicked element up to its ListViewItem, so that clicks outside any
            // item container execute nothing. The item's DataContext is the command parameter for
            // both CanExecute and Execute.
            this.MouseDoubleClick += new MouseButtonEventHandler((s, a) =>
            {
                if (ListItemDoubleClickCommand == null)
                    return;

                DependencyObject original = a.OriginalSource as DependencyObject;
                if (original == null)
                    return;

                // A null result, meaning no enclosing ListViewItem was found, ends the handler.
                var item = original.FindVisualParent<ListViewItem>();
                if (item == null)
                    return;

                if (ListItemDoubleClickCommand.CanExecute(item.DataContext))
                    ListItemDoubleClickCommand.Execute(item.DataContext);
            });
            
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Every generated item container is an ObrotroListViewItem. GetItemAtIndex and the
        /// double-click handler then find these containers through the ListViewItem type.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ObrotroListViewItem();
        }

        /// <summary>
        /// A plain Space toggles the checked state of every selected item through ListSupport and
        /// marks the key handled. Space with any modifier, such as Ctrl+Space, falls through to the
        /// base ListView handling.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Space:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ListSupport.ToggleSelectedItemsCheckedState(SelectedItems);
                        e.Handled = true;
                    }
                    break;
                default:
                    break;
            }

            // The base runs only for unhandled keys, so a plain Space never reaches the base
            // selection logic.
            if (!e.Handled)
                base.OnKeyDown(e);
        }
        #endregion

        #region Attached Dependencyproperties
        /// <summary>
        /// The CLR wrapper for BoundSelectItemsProperty, whose registered name is
        /// BoundSelectedItems. That registered name is the one XAML bindings use.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Need to be settable via XAML")]
        public IList BoundSelectedItems
        {
            get { return (IList)GetValue(BoundSelectItemsProperty); }
            set { SetValue(BoundSelectItemsProperty, value); }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Need to be settable via XAML")]
        public IList CheckedItems
        {
            get { return (IList)GetValue(CheckedItemsProperty); }
            set { SetValue(CheckedItemsProperty, value); }
        }

        /// <summary>
        /// The nullable type allows a third, indeterminate header state besides true and false; the
        /// default is false.
        /// </summary>
        public bool? IsHeaderChecked
        {
            get { return (bool?)GetValue(IsHeaderCheckedProperty); }
            set { SetValue(IsHeaderCheckedProperty, value); }
        }

        /// <summary>
        /// Run by the double-click handler set up in the constructor.
        /// </summary>
        public System.Windows.Input.ICommand ListItemDoubleClickCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(ListItemDoubleClickCommandProperty); }
            set { SetValue(ListItemDoubleClickCommandProperty, value); }
        }
        #endregion

        #region OnItemsSourceChanged

        /// <summary>
        /// Called when the itemsource is changed
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // ListSupport is told about the swap before the base implementation runs.
            _listSupport.OnItemsSourceChangedWorker(oldValue, newValue);
            
            base.OnItemsSourceChanged(oldValue, newValue);

            // Only sources that raise change notifications get the handler that reapplies the
            // local sort and tracks group headers.
            INotifyCollectionChanged collection = this.ItemsSource as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged += CollectChangedCollectionChanged;
            }

            // Watching the column collection lets newly added columns start unsorted and lets a
            // default sort column be chosen.
            GridView view = this.View as GridView;
            if (view != null)
            {
                view.Columns.CollectionChanged += ColumnsCollectionChanged;
            }
        }
        #endregion

        #region OnMouseDown
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // After the base handling, focus is moved into the list so that
            // OnIsKeyboardFocusWithinChanged can align the selection with the mouse position.
            base.OnMouseDown(e);

            //http://stackoverflow.com/questions/11702643/keyboard-and-mouse-listview-selection-coordination
            this.Focus();
        }
        #endregion OnMouseDown

        #region OnIsKeyboardFocusWithinChanged
        /// <summary>
        /// Handles the event in which the focus is changed.
        /// If the focus within our control is changed visible ...
        /// 
        /// see http://stackoverflow.com/questions/11702643/keyboard-and-mouse-listview-selection-coordination
        /// </summary>
        /// <param name="e"></param>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only focus entering the list matters; losing focus returns at once.
            base.OnIsKeyboardFocusWithinChanged(e);
            if (!(bool)e.NewValue)
            {
                return;
            }

            // Find the first item that has the mouse over it: consider it as "selected" (the WPF hottrack behavior cannot be stopped)
            int i = 0;
            // The first generated container under the mouse becomes the selected and focused item,
            // so keyboard navigation continues from where the user clicked. Indexes with no
            // container come back null and are skipped.
            for (; i <= Items.Count; i++)
            {
                ListViewItem itemContainer = this.GetItemAtIndex(i);
                if (itemContainer == null || !itemContainer.IsMouseOver)
                {
                    continue;
                }

                this.SelectedIndex = i;
                itemContainer.Focus();
                return;
            }

            // otherwise, select the currently selected item or the first item (it seems WPF does it for you)
            int selectedIndexToSet = this.SelectedIndex >= 0 ? this.SelectedIndex : 0;
            // If nothing was under the mouse, the current selection is kept; with no selection
            // (SelectedIndex -1), index 0 is selected.
            this.SelectedIndex = selectedIndexToSet;

            // The container may not exist, for example when it is virtualized; in that case focus
            // is left where it is.
            var containerAtIndex = this.GetItemAtIndex(selectedIndexToSet);
            if (containerAtIndex != null)
            {
                containerAtIndex.Focus();
            }
        }
        #endregion OnIsKeyboardFocusWithinChanged

        #region GetItemAtIndex
        /// <summary>
        /// Maps an item index to its generated container. Returns null when no ListViewItem exists
        /// for that index.
        /// </summary>
        private ListViewItem GetItemAtIndex(int index)
        {
            return this.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
        }
        #endregion GetItemAtIndex

        #region ColumnHeaderVisibility
        /// <summary>
        /// There is no change callback; the value only takes effect where something binds to it.
        /// </summary>
        public Visibility ColumnHeaderVisibility
        {
            get { return (Visibility)GetValue(ColumnHeaderVisibilityProperty); }
            set { SetValue(ColumnHeaderVisibilityProperty, value); }
        }
        #endregion
        
        #region Sorting
        /// <summary>
        /// Setting this runs SortableChanged through the property callback.
        /// </summary>
        public bool Sortable
        {
            get { return (bool)GetValue(SortableProperty); }
            set { SetValue(SortableProperty, value); }
        }

        // Operates if the Sortable property value changes
        private void SortableChanged(bool listViewSortable)
        {
            // true on a loaded list starts sorting at once. true before loading defers the start
            // to the Loaded event. false runs StopSorting.
            if (listViewSortable)
            {
                // if the list view is loaded
                if (IsLoaded)
                {
                    // initialize sorting smoothly as there was before
                    SetStartingSortingColumn();

                    return;
                }
                
                // else subscribe to ListViewLoaded event
                Loaded += ListViewLoaded;
            }
            else
            {
                // The header click handler stays registered; ColumnHeaderClick itself returns
                // while Sortable is false.
                StopSorting();
            }
        }

        // Subscribes to the Click event of column headers and checks if there are columns with column property already chosen.
        // in the positive case they are set as the initial sorting columns
        // else the first column is set as the one to sort
        private void SetStartingSortingColumn()
        {
            // Starts tracking group headers with an empty set.
            _groups = new HashSet<IGroupHeader>();

            // Removing before adding keeps exactly one ColumnHeaderClick registration when sorting
            // is started more than once, for example when Sortable is toggled off and on again.
            RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ColumnHeaderClick));
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ColumnHeaderClick));

            GridView gridView = this.View as GridView;

            // Without a GridView with columns, only the click handler is registered.
            if (gridView == null)
                return;

            if (!gridView.Columns.Any())
                return;

            // A column that already carries a direction, for example one set in XAML, wins.
            // Otherwise the first column is marked Ascending.
            GridViewColumn startingSortingColumn =
                gridView.Columns.FirstOrDefault(x => GetColumnSortDirection(x).HasValue);

            // if no sortables columns then set the first item as starting mark
            if (startingSortingColumn == null)
            {
                startingSortingColumn = gridView.Columns.First();
                SetColumnSortDirection(startingSortingColumn, ListSortDirection.Ascending);
            }

            // An initial sort is requested only through SortCommand. Without a command, local
            // sorting first happens on a header click or a collection change.
            var command = SortCommand;
            if (command != null)
            {
                var property = GetPropertyToSortOn(startingSortingColumn);
                var direction = GetColumnSortDirection(startingSortingColumn);
                if (!string.IsNullOrEmpty(property) && direction.HasValue)
                {
                    var criteria = new SortCriteria(property, direction.Value);
                    command.Execute(criteria);
                }
            }
        }

        /// <summary>
        /// An explicit SortByPropertyName on the column wins; otherwise the path of
        /// DisplayMemberBinding is used. Example: a column with DisplayMemberBinding {Binding Name}
        /// and no attached value gives "Name". A column with only a CellTemplate and no attached
        /// value gives null, so clicks on its header sort nothing.
        /// </summary>
        private static string GetPropertyToSortOn(GridViewColumn column)
        {
            var propertyName = GetSortByPropertyName(column);

            if (string.IsNullOrEmpty(propertyName))
            {
                // Use the bound property as fallback
                var bindning = column.DisplayMemberBinding as Binding;

                if (bindning != null)
                {
                    propertyName = bindning.Path.Path;
                }
            }
            return propertyName;
        }

        private void ListViewLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes a later Loaded event, for example after the list is
            // re-added to the tree, not run the start-up again.
            Loaded -= ListViewLoaded;
            SetStartingSortingColumn();
        }

        /// <summary>
        /// New columns start with their direction cleared. Then, if no column carries a direction,
        /// the first column is marked Ascending and, when a SortCommand exists, that sort is
        /// requested. Example: adding a column while column 0 is already Descending changes nothing
        /// beyond clearing the new column.
        /// </summary>
        public void ColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // GridViewColumn derives from DependencyObject, so each added column can hold the
                // attached direction.
                foreach (var column in e.NewItems.Cast<DependencyObject>())
                {
                    SetColumnSortDirection(column, null);
                }
            }

            GridView gridView = View as GridView;

            if (gridView != null && gridView.Columns.Any())
            {
                var startingSortingColumn = gridView.Columns.FirstOrDefault(x => GetColumnSortDirection(x).HasValue);

                if (startingSortingColumn == null)
                {
                    startingSortingColumn = gridView.Columns.First();
                    // This is the same first column just stored in startingSortingColumn.
                    SetColumnSortDirection(gridView.Columns.First(), ListSortDirection.Ascending);
                    var command = SortCommand;
                    if (command != null)
                    {
                        var property = GetPropertyToSortOn(startingSortingColumn);
                        var direction = GetColumnSortDirection(startingSortingColumn);
                        if (!string.IsNullOrEmpty(property) && direction.HasValue)
                        {
                            var criteria = new SortCriteria(property, direction.Value);
                            command.Execute(criteria);
                        }
                    }
                }
            }
        }

        // Cleans sorting on removal the event subscriptions and sorting marks (sporting arrows)
        private void StopSorting()
        {
            // Detaching this handler also stops the local re-sort and the group-header tracking
            // that run on item collection changes.
            INotifyCollectionChanged itemsSource = ItemsSource as INotifyCollectionChanged;
            if (itemsSource != null)
            {
                // removes the event handler if exists
                itemsSource.CollectionChanged -= CollectChangedCollectionChanged;
            }

            GridView gridView = View as GridView;

            if (gridView != null)
            {
                // Only the first column found with a direction is cleared.
                var currentColumn = gridView.Columns.FirstOrDefault(x => GetColumnSortDirection(x).HasValue);
                if (currentColumn != null)
                    SetColumnSortDirection(currentColumn, null);
            }
        }

        /// <summary>
        /// When set, every sort is sent to this command as SortCriteria. The local ApplySort and
        /// the re-sort on collection changes are then skipped.
        /// </summary>
        public ICommand SortCommand
        {
            get { return (ICommand)GetValue(SortCommandProperty); }
            set { SetValue(SortCommandProperty, value); }
        }

        /// <summary>
        /// The attached value on a column names the item property to sort on and takes priority
        /// over the column's DisplayMemberBinding path.
        /// </summary>
        public static string GetSortByPropertyName(DependencyObject obj)
        {
            return (string)obj.GetValue(SortByPropertyNameProperty);
        }

        public static void SetSortByPropertyName(DependencyObject obj, string value)
        {
            obj.SetValue(SortByPropertyNameProperty, value);
        }

        /// <summary>
        /// Either set explicitly or filled in lazily by GetSortedType from the first item that is
        /// not an IGroupHeader. Once set, it fixes the property lookup for all later sorts.
        /// </summary>
        public Type SortableType
        {
            get { return (Type)GetValue(SortableTypeProperty); }
            set { SetValue(SortableTypeProperty, value); }
        }

        // Marks a column header item of being clicked with byKey trigger
        // sets arrows and calls the sorting method (needs view refresh afterwards)
        private void ColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            // ClickEvent bubbles up from any ButtonBase in the list, including check boxes inside
            // items, so only column headers with a column are handled. A header whose Column is
            // null returns here.
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;

            if (header == null || header.Column == null)
            {
                return;
            }

            GridViewColumn clickedColumn = header.Column;

            // Columns with no resolvable property name cannot be sorted, so their clicks are
            // ignored.
            var property = GetPropertyToSortOn(clickedColumn);
            if (string.IsNullOrEmpty(property))
            {
                return;
            }

            // if it is not able to sort -> return
            if (!Sortable)
            {
                return;
            }

            // set the current sorting direction
            ListSortDirection? direction = GetColumnSortDirection(clickedColumn);

            // firstly click the header - Ascending, otherwise Descending
            ListSortDirection newDir = !direction.HasValue
                                                   ? (GetSortedType(property) == typeof(DateTime)
                                                          ? ListSortDirection.Descending
                                                          : ListSortDirection.Ascending)
                                                   : (direction == ListSortDirection.Ascending
                                                          ? ListSortDirection.Descending
                                                          : ListSortDirection.Ascending);

            // make all the header arrows invisible   
            DependencyObject parent = header.Parent;
            // Every sibling header's column is reset to null except the clicked one, which gets
            // newDir. As a result, at most one column stays marked, and headers with
            // PropagateColumnProperties pick the change up through AttachListener.
            if(parent != null)
            { 
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    GridViewColumnHeader columnHeader = VisualTreeHelper.GetChild(parent, i) as GridViewColumnHeader;
                    if (columnHeader != null && columnHeader.Column != null)
                    {
                        SetColumnSortDirection(columnHeader.Column, columnHeader.Column == header.Column ? newDir : null);
                    }
                }
            }

            // With a command the sort is delegated; without one it is applied locally to the
            // default view.
            var command = SortCommand;
            if (command != null)
            {
                if (!string.IsNullOrEmpty(property))
                {
                    var criteria = new SortCriteria(property, newDir);
                    command.Execute(criteria);
                }
            }
            else
            {
                ApplySort(property, newDir);
            }
        }

        /* if the source of the list view changes when sorting is already set then 
         * it is set for new source in spite of replacing collect
         * */
        private void CollectChangedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // With a SortCommand the handler returns at once, so group headers are not tracked
            // either.
            var command = SortCommand;
            if (command != null)
            {
                return;
            }
            var defaultView = (ListCollectionView)CollectionViewSource.GetDefaultView(ItemsSource);
            
            // A null CustomSort means no local sort is currently active on the view, so the one
            // marked column is applied again.
            if (defaultView != null && defaultView.CustomSort == null)
            {
                GridView gridView = View as GridView;
                if (gridView!=null)
                {
                    var column = gridView.Columns.FirstOrDefault(x => GetColumnSortDirection(x).HasValue);

                    if (column!=null)
                    {
                        // Value exists here because the column was selected for having a
                        // direction.
                        ApplySort(GetPropertyToSortOn(column), GetColumnSortDirection(column).Value);
                    }
                }
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    // A copy is enumerated because RemoveGroupListens removes entries from
                    // _groups, and changing a HashSet while enumerating it throws.
                    RemoveGroupListens(_groups.ToList());
                    break;

                case NotifyCollectionChangedAction.Add:
                    AddGroupListens(e.NewItems.OfType<IGroupHeader>());
                    break;

                case NotifyCollectionChangedAction.Remove:
                    RemoveGroupListens(e.OldItems.OfType<IGroupHeader>());
                    break;
                // Replace subscribes the new headers and then unsubscribes the old ones. Move and
                // other actions leave the tracking unchanged.
                case NotifyCollectionChangedAction.Replace:
                    AddGroupListens(e.NewItems.OfType<IGroupHeader>());
                    RemoveGroupListens(e.OldItems.OfType<IGroupHeader>());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the CLR type of the named property on SortableType. Returns null when the list
        /// is empty, when it holds only group headers, or when no property has that name.
        /// </summary>
        private Type GetSortedType(string propertyName)
        {
            if (SortableType == null)
            {
                if (this.Items.IsEmpty)
                    return null;

                object firstItem = null;

                // find the first item that is not an IGroupHeader
                var itemenumerator = this.ItemsSource.GetEnumerator();
                while (itemenumerator.MoveNext())
                {
                    var item = itemenumerator.Current;
                    if (item is IGroupHeader)
                        continue;

                    firstItem = item;
                    break;
                }

                if (firstItem == null)
                    return null;

                // Storing the type through the dependency property caches it for every later call.
                SortableType = firstItem.GetType();
            }

            // Type.GetProperty looks up a public property by its exact name.
            PropertyInfo property = SortableType.GetProperty(propertyName);
            if (property == null)
                return null;

            return (property).PropertyType;
        }

        // Adds events handlers for group headers expanded and collapsed
        private void AddGroupListens(IEnumerable<IGroupHeader> groups)
        {
            // Each header is subscribed to expand and collapse changes and recorded, so that a
            // Reset can unsubscribe all of them.
            foreach (var group in groups)
            {
                group.ExpandedChanged += GroupHeaderExpandedChanged;
                _groups.Add(group);
            }
        }

        // removes events handlers for group headers expanded and collapsed
        private void RemoveGroupListens(IEnumerable<IGroupHeader> groups)
        {
            foreach (var group in groups)
            {
                // Unsubscribed headers are also dropped from _groups.
                group.ExpandedChanged -= GroupHeaderExpandedChanged;
                _groups.Remove(group);
            }
        }

        /// <summary>
        /// Rebuilds the filter from the current grouping property and assigns it; assigning Filter
        /// on a ListCollectionView refreshes the view.
        /// </summary>
        private void GroupHeaderExpandedChanged(object sender, EventArgs e)
        {
            ListViewFilter filter = new ListViewFilter(GetGroupingProperty());
            var defaultView = (ListCollectionView)CollectionViewSource.GetDefaultView(ItemsSource);
            defaultView.Filter = filter.FilterFunction;
        }
        #region ApplySort
        // Applies the sorting rule to the list view
        // set the property to sort on, CustomSort 
        private void ApplySort(string propertyName, ListSortDirection sortDirection)
        {
            // A null name is ignored.
            if (propertyName == null)
            {
                return;
            }

            // The property is recorded before the type check, so GetGroupingProperty returns it
            // even when the sort below is not applied.
            _currentProperty = propertyName;
            var defaultView = (ListCollectionView)CollectionViewSource.GetDefaultView(ItemsSource);

            // create the information on how to sort
            Type sortedType = GetSortedType(propertyName);
            if (sortedType == null)
                return;

            // Builds Comparer<T>.Default for the property type through reflection. Example: an int
            // property gives Comparer<int>.Default.
            Type comparerType = typeof(Comparer<>).MakeGenericType(sortedType);
            PropertyInfo defaultPropertyGetter = comparerType.GetProperty("Default");
            object defaultComparer = defaultPropertyGetter.GetValue(null, null);
            SortDefinition sortingDefinition = new SortDefinition
            {
                FieldName = propertyName,
                Comparer = defaultComparer,
                Direction = sortDirection
            };

            // DeferRefresh bundles the Filter and CustomSort assignments into a single view
            // refresh when the block ends.
            using (Items.DeferRefresh())
            {
                // set the sorting direction
                ListViewFilter filter = new ListViewFilter(GetGroupingProperty());
                defaultView.Filter = filter.FilterFunction;
                defaultView.CustomSort = ComparerGenerator.Generate(new[] { sortingDefinition }, sortDirection, SortableType, propertyName);
            }
        }
        #endregion
        #endregion

        #region PropagateColumnProperties
        // Attaches the sorting event on the header with the needed column property dow be attached
        private static void AttachListener(DependencyObject d, DependencyPropertyChangedEventArgs dpcea)
        {
            // The direct cast means the attached property may only be set on GridViewColumnHeader;
            // any other element throws InvalidCastException. The callback runs on every value
            // change, whatever the new value is.
            GridViewColumnHeader ch = (GridViewColumnHeader)d;
            // Headers without a column are skipped.
            if (ch.Column == null)
            {
                return;
            }

            // subscribe to changes in the column headers linked sorting directions
            EventHandler sortDirectionHandler = (s, e) =>
            {
                // Copies the column's direction onto the header's own ColumnSortDirection, so the
                // header's template can read the direction from the header itself.
                SetColumnSortDirection(ch, GetColumnSortDirection(ch.Column));
            };
            
            // creates the event handler for the sorting direction changes
            DependencyPropertyDescriptor sortDirectionDescriptor = DependencyPropertyDescriptor.FromProperty(ColumnSortDirectionProperty, typeof(GridViewColumn));
            // The descriptor notifies on every change of the attached value on this specific
            // column instance.
            sortDirectionDescriptor.AddValueChanged(ch.Column, sortDirectionHandler);

            // Seeds the header with the column's current direction, because the handler only runs
            // on later changes.
            SetColumnSortDirection(ch, GetColumnSortDirection(ch.Column));

            // Unsubscribe the sort direction handler when the header is unloaded
            ch.Unloaded += (s, e) =>
            {
                // The column is read again when the header unloads to remove the handler.
                sortDirectionDescriptor.RemoveValueChanged(ch.Column, sortDirectionHandler);
            };
        }

        /// <summary>
        /// Works on any DependencyObject. Columns hold the sort state, and headers hold a mirrored
        /// copy.
        /// </summary>
        public static ListSortDirection? GetColumnSortDirection(DependencyObject obj)
        {
            return (ListSortDirection?)obj.GetValue(ColumnSortDirectionProperty);
        }

        public static void SetColumnSortDirection(DependencyObject obj, ListSortDirection? value)
        {
            obj.SetValue(ColumnSortDirectionProperty, value);
        }

        public static bool GetPropagateColumnProperties(DependencyObject obj)
        {
            return (bool)obj.GetValue(PropagateColumnPropertiesProperty);
        }

        public static void SetPropagateColumnProperties(DependencyObject obj, bool value)
        {
            obj.SetValue(PropagateColumnPropertiesProperty, value);
        }

        /// <summary>
        /// A plain CLR property with no change notification. It is used by GetGroupingProperty only
        /// while no local sort has recorded a property.
        /// </summary>
        public string DefaultGroupingProperty { get; set; }

        /// <summary>
        /// Written only by ApplySort.
        /// </summary>
        private string _currentProperty = "";

        /// <summary>
        /// Example: after ApplySort on "Name", "Name" is returned. With the initial empty value,
        /// DefaultGroupingProperty is returned, which may be null.
        /// </summary>
        public string GetGroupingProperty()
        {
            if (!String.IsNullOrEmpty(_currentProperty))
            {
                return _currentProperty;
            }
            return DefaultGroupingProperty;
        }
        #endregion

        #region StatusBar

        /// <summary>
        /// Binding value for the StatusBar
        /// </summary>
        public object StatusBar
        {
            // No change callback; the value only takes effect where something binds to it.
            get { return GetValue(StatusBarProperty); }
            set { SetValue(StatusBarProperty, value); }
        }

        /// <summary>
        /// Determines whether the StatusBar will be show or not
        /// </summary>
        public bool ShowStatusBar
        {
            // Defaults to false and has no change callback.
            get { return (bool)GetValue(ShowStatusBarProperty); }
            set { SetValue(ShowStatusBarProperty, value); }
        }

        #endregion

        #region IObrotroListControl Members

        /// <summary>
        /// The explicit implementation hands the base ListView collections to IObrotroListControl.
        /// </summary>
        ItemCollection IObrotroListControl.Items
        {
            // The explicit interface members expose the base ListView collections.
            get { return Items; }
        }

        IList IObrotroListControl.SelectedItems
        {
            get { return SelectedItems; }
        }

        #endregion IObrotroListControl Members
    }
}
