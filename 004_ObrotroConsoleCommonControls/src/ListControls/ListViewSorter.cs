/*
 * Adds click-to-sort to a ListView whose columns are GridView columns. Setting Sortable to true on
 * the ListView subscribes a handler to header clicks, and each column names the item property to
 * sort by through SortByPropertyName. On a click, the handler clears the sort state on every
 * sibling header and marks the clicked one. It then calls ApplySort on the ListView's items, which
 * toggles or resets the direction, and writes the result back to the header through
 * ColumnSortDirection. IsColumnSorted and ColumnSortDirection are only written here, as state for
 * other code to read.
 */
namespace Obrotro.Console.CommonControls.ListControls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using System.Windows.Controls;
    using System.Windows.Media;

    public static class ListViewSorter
    {
        #region Is column sorted

        /// <summary>
        /// After a click, this is true only on the clicked header; its sibling headers are reset to
        /// false.
        /// </summary>
        public static readonly DependencyProperty IsColumnSortedProperty =
            DependencyProperty.RegisterAttached(
                "IsColumnSorted",
                typeof(bool),
                typeof(ListViewSorter),
                new UIPropertyMetadata(false));

        public static bool GetIsColumnSorted(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsColumnSortedProperty);
        }

        public static void SetIsColumnSorted(DependencyObject obj, bool value)
        {
            obj.SetValue(IsColumnSortedProperty, value);
        }

        #endregion

        #region Column sort direction

        /// <summary>
        /// Headers that are not the current sort column hold None; the clicked header gets the
        /// value ApplySort returns.
        /// </summary>
        public static readonly DependencyProperty ColumnSortDirectionProperty =
            DependencyProperty.RegisterAttached(
                "ColumnSortDirection",
                typeof(SortDirection),
                typeof(ListViewSorter),
                new UIPropertyMetadata(SortDirection.None));

        public static SortDirection GetColumnSortDirection(DependencyObject obj)
        {
            return (SortDirection)obj.GetValue(ColumnSortDirectionProperty);
        }

        public static void SetColumnSortDirection(DependencyObject obj, SortDirection value)
        {
            obj.SetValue(ColumnSortDirectionProperty, value);
        }

        #endregion

        #region Sortable

        public static readonly DependencyProperty SortableProperty = DependencyProperty.RegisterAttached(
                                                                                "Sortable",
                                                                                typeof(bool),
                                                                                typeof(ListViewSorter),
                                                                                new UIPropertyMetadata(
                                                                                    false,
                                                                                    (o, e) =>
                                                                                        {
                                                                                            // Setting Sortable on anything other than a ListView
                                                                                            // throws, whether the value is true or false.
                                                                                            ListView lv = o as ListView;
                                                                                            if (lv == null)
                                                                                            {
                                                                                                throw new InvalidOperationException("Property can only be assigned to a listview");
                                                                                            }

                                                                                            bool oldValue = (bool)e.OldValue;
                                                                                            bool newValue = (bool)e.NewValue;

                                                                                            // The handler is added only on a false-to-true
                                                                                            // change and removed only on a true-to-false change,
                                                                                            // so this property attaches at most one
                                                                                            // ColumnHeader_Click subscription to a ListView.
                                                                                            if (oldValue && !newValue)
                                                                                            {
                                                                                                lv.RemoveHandler(Button.ClickEvent, new RoutedEventHandler(ColumnHeader_Click));
                                                                                            }
                                                                                            if (!oldValue && newValue)
                                                                                            {
                                                                                                // GridViewColumnHeader is a ButtonBase, and its
                                                                                                // Click event bubbles up, so one handler on the
                                                                                                // ListView sees every header click. It also sees
                                                                                                // clicks from any other button inside the list,
                                                                                                // which ColumnHeader_Click filters out.
                                                                                                lv.AddHandler(Button.ClickEvent, new RoutedEventHandler(ColumnHeader_Click));
                                                                                            }
                                                                                        }));

        public static bool GetSortable(DependencyObject obj)
        {
            return (bool)obj.GetValue(SortableProperty);
        }

        public static void SetSortable(DependencyObject obj, bool value)
        {
            obj.SetValue(SortableProperty, value);
        }

        #endregion

        #region Sort By Property

        /// <summary>
        /// Set on a GridViewColumn. While it stays null or empty, clicking that column's header
        /// does nothing.
        /// </summary>
        public static readonly DependencyProperty SortByPropertyNameProperty =
            DependencyProperty.RegisterAttached(
                "SortByPropertyName",
                typeof(string),
                typeof(ListViewSorter),
                new UIPropertyMetadata(null));

        public static string GetSortByPropertyName(DependencyObject obj)
        {
            return (string)obj.GetValue(SortByPropertyNameProperty);
        }

        public static void SetSortByPropertyName(DependencyObject obj, string value)
        {
            obj.SetValue(SortByPropertyNameProperty, value);
        }

        #endregion

        private static void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is checked because the bubbled click may come from any button. A
            // header with no Column, such as the filler header after the last column, is ignored.
            GridViewColumnHeader ch = e.OriginalSource as GridViewColumnHeader;
            if (ch == null || ch.Column == null)
            {
                return;
            }

            string propertyName = GetSortByPropertyName(ch.Column);
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            // The ListView is found by walking up from the header rather than taken from sender,
            // and the click is dropped if none is found.
            ListView lv = WpfExtensions.FindVisualParent<ListView>(ch);
            if (lv == null)
            {
                return;
            }

            // Sorting is skipped unless the ListView found this way has Sortable set.
            if (!GetSortable(lv))
            {
                return;
            }

            // Every GridViewColumnHeader among the visual children of the clicked header's parent
            // is reset, so afterwards only the clicked header among them is marked as sorted.
            DependencyObject parent = ch.Parent;
            if (parent != null)
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; ++i)
                {
                    DependencyObject obj = VisualTreeHelper.GetChild(parent, i);
                    if (obj is GridViewColumnHeader)
                    {
                        obj.SetValue(ColumnSortDirectionProperty, SortDirection.None);
                        obj.SetValue(IsColumnSortedProperty, false);
                    }
                }
            }

            // The header is marked as sorted first; its direction is written after ApplySort
            // because the toggle decides it.
            ch.SetValue(IsColumnSortedProperty, true);
            // lv.Items is the ListView's ItemCollection, which serves as the ICollectionView to
            // sort.
            SortDirection sortDirection = ApplySort(lv.Items, propertyName);
            ch.SetValue(ColumnSortDirectionProperty, sortDirection);
        }

        /// <summary>
        /// Only the first SortDescription is compared, and all of them are cleared, so the view
        /// ends with at most one. Example: with Name ascending first, ApplySort(view, "Name") gives
        /// Name descending; a following ApplySort(view, "Age") starts Age at ascending.
        /// </summary>
        public static SortDirection ApplySort(ICollectionView view, string propertyName)
        {
            ListSortDirection direction = ListSortDirection.Ascending;
            if (view.SortDescriptions.Count > 0)
            {
                SortDescription currentSort = view.SortDescriptions[0];
                if (currentSort.PropertyName == propertyName)
                {
                    direction = currentSort.Direction == ListSortDirection.Ascending ?
                                             ListSortDirection.Descending :
                                             ListSortDirection.Ascending;
                }

                view.SortDescriptions.Clear();
            }

            // With a null or empty name, existing sorting is still cleared, no new sort is added,
            // and Ascending is returned.
            if (!string.IsNullOrEmpty(propertyName))
            {
                view.SortDescriptions.Add(new SortDescription(propertyName, direction));
            }

            // Converts to this library's SortDirection; None is never returned from here.
            return direction == ListSortDirection.Ascending ?
                                             SortDirection.Ascending :
                                             SortDirection.Descending;
        }
    }
}
