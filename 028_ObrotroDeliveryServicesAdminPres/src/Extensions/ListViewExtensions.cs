using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Converters;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Logging = Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.Extensions
{
    /// <summary>
    /// Provides extensions to standard <see cref="ListView"/> functinoality.
    /// </summary>
    public class ListViewExtensions : DependencyObject
    {
        /// <summary>
        /// Applies a mapping from <see cref="ListView"/> to whether it is currently visible.
        /// </summary>
        private static readonly Dictionary<ListView, bool> ExtendedListViews = new Dictionary<ListView, bool>();

        /// <summary>
        /// Applies a mapping from <see cref="ListView"/> to whether it requires another layout pass.
        /// </summary>
        private static readonly Dictionary<ListView, bool> LayoutNeededListViews = new Dictionary<ListView, bool>();

        /// <summary>
        /// Applies a mapping from <see cref="ListView"/> to its AutoSizeColumns property value.
        /// </summary>
        private static readonly Dictionary<ListView, bool> AutoSizeListViews = new Dictionary<ListView, bool>();

        /// <summary>
        /// Applies a mapping from <see cref="ListView"/> to its ExpandLastColumns property value.
        /// </summary>
        private static readonly Dictionary<ListView, bool> ExpandLastColumnListViews = new Dictionary<ListView, bool>();

        /// <summary>
        /// Both attached properties apply only to ListView. Their values are also copied into the
        /// static dictionaries above, which the layout handlers read.
        /// </summary>
        public static readonly DependencyProperty AutoSizeColumnsProperty;
        public static readonly DependencyProperty ExpandLastColumnProperty;

        private const string AutoSizeColumnsPropertyName = "AutoSizeColumns";
        private const string ExpandLastColumnPropertyName = "ExpandLastColumn";

        static ListViewExtensions()
        {
            AutoSizeColumnsProperty = DependencyProperty.RegisterAttached(AutoSizeColumnsPropertyName,
                typeof(bool), typeof(ListViewExtensions),
                new UIPropertyMetadata(false, OnAutoSizeColumnsPropertyChanged));

            ExpandLastColumnProperty = DependencyProperty.RegisterAttached(ExpandLastColumnPropertyName,
                typeof(bool), typeof(ListViewExtensions),
                new UIPropertyMetadata(false, OnExpandLastColumnPropertyChanged));
        }

        /// <summary>
        /// Gets a value indicating whether to automatically size the columns of a <see cref="ListView"/> control.
        /// </summary>
        public static bool GetAutoSizeColumns(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoSizeColumnsProperty);
        }
        /// <summary>
        /// Sets a value indicating whether to automatically size the columns of a <see cref="ListView"/> control.
        /// </summary>
        public static void SetAutoSizeColumns(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoSizeColumnsProperty, value);
        }
        public static void OnAutoSizeColumnsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var listView = GetDependencyObjectAsListView(source, AutoSizeColumnsPropertyName);

            // Subscription is idempotent per ListView. The value is recorded for layout passes and
            // then applied once right away.
            SubscribeToListViewEvents(listView);
            var autoSizeColumns = ((bool)args.NewValue);
            // A later change for the same ListView overwrites its entry.
            ListViewExtensions.AutoSizeListViews[listView] = autoSizeColumns;

            if (autoSizeColumns)
            {
                AutoSizeColumns(listView);
            }
        }

        /// <summary>
        /// Gets a value indicating whether to automatically expand the last column of a <see cref="ListView"/> control to fill the remaining space.
        /// </summary>
        public static bool GetExpandLastColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(ExpandLastColumnProperty);
        }
        /// <summary>
        /// Sets a value indicating whether to automatically expand the last column of a <see cref="ListView"/> control to fill the remaining space.
        /// </summary>
        public static void SetExpandLastColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(ExpandLastColumnProperty, value);
        }
        public static void OnExpandLastColumnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var listView = GetDependencyObjectAsListView(source, ExpandLastColumnPropertyName);

            SubscribeToListViewEvents(listView);
            var expandLastColumn = ((bool)args.NewValue);
            ListViewExtensions.ExpandLastColumnListViews[listView] = expandLastColumn;

            if (expandLastColumn)
            {
                ExpandLastColumn(listView);
            }
        }

        private static ListView GetDependencyObjectAsListView(DependencyObject source, string propertyName)
        {
            var listView = source as ListView;
            if (listView == null)
            {
                throw new ArgumentException(String.Format(Resources.ControlExtensions_Error_PropertyCanOnlyBeUsedWithControlInstancesOfType, propertyName, typeof(ListView).FullName));
            }

            return listView;
        }

        private static bool GetAutoSizeColumnsForListView(ListView listView)
        {
            // A ListView with no recorded value counts as false.
            return ListViewExtensions.AutoSizeListViews.ContainsKey(listView) && ListViewExtensions.AutoSizeListViews[listView];
        }

        private static bool GetExpandLastColumnForListView(ListView listView)
        {
            return ListViewExtensions.ExpandLastColumnListViews.ContainsKey(listView) && ListViewExtensions.ExpandLastColumnListViews[listView];
        }

        private static void SubscribeToListViewEvents(ListView listView)
        {
            // A ListView is hooked only once, however many of the properties it uses.
            if (ExtendedListViews.ContainsKey(listView))
            {
                return;
            }

            listView.LayoutUpdated += OnListViewLayoutUpdated;
            listView.IsVisibleChanged += OnListViewIsVisibleChanged;
            listView.Unloaded += OnListViewUnloaded;

            // The first pass is always requested. SetColumnWidths then clears this flag once the
            // widths stop changing.
            ListViewExtensions.ExtendedListViews.Add(listView, listView.IsVisible);
            ListViewExtensions.LayoutNeededListViews.Add(listView, true);
        }

        private static void OnListViewIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var listView = sender as ListView;
            if (listView == null) return;

            if (ListViewExtensions.ExtendedListViews.ContainsKey(listView))
            {
                // Hidden list views keep their entry but are skipped by the layout handler until
                // they become visible again.
                ListViewExtensions.ExtendedListViews[listView] = (bool) e.NewValue;
            }
        }

        /// <summary>
        /// The handler is shared, so any hooked ListView's LayoutUpdated walks every registered
        /// view that is visible and still flagged as needing layout.
        /// </summary>
        private static void OnListViewLayoutUpdated(object sender, EventArgs e)
        {
            foreach (var kvp in ListViewExtensions.ExtendedListViews)
            {
                if (kvp.Value && LayoutNeededListViews[kvp.Key])
                {
                    SetColumnWidths(kvp.Key);
                }
            }
        }

        private static void OnListViewUnloaded(object sender, RoutedEventArgs e)
        {
            var listView = sender as ListView;
            if (listView == null) return;

            if (ListViewExtensions.ExtendedListViews.ContainsKey(listView))
            {
                // Unsubscribes from all three events and drops the view from every map, so layout
                // passes no longer touch it. The next Loaded hooks it again.
                listView.LayoutUpdated -= OnListViewLayoutUpdated;
                listView.IsVisibleChanged -= OnListViewIsVisibleChanged;
                listView.Unloaded -= OnListViewUnloaded;

                ListViewExtensions.ExtendedListViews.Remove(listView);
                ListViewExtensions.LayoutNeededListViews.Remove(listView);
                ListViewExtensions.AutoSizeListViews.Remove(listView);
                ListViewExtensions.ExpandLastColumnListViews.Remove(listView);

                listView.Loaded -= OnListViewLoaded;
                listView.Loaded += OnListViewLoaded;
            }
        }

        private static void OnListViewLoaded(object sender, RoutedEventArgs e)
        {
            var listView = sender as ListView;
            if (listView == null) return;

            listView.Loaded -= OnListViewLoaded;
            SubscribeToListViewEvents(listView);
            ListViewExtensions.AutoSizeListViews[listView] = GetAutoSizeColumns(listView);
            ListViewExtensions.ExpandLastColumnListViews[listView] = GetExpandLastColumn(listView);
        }

        private static void SetColumnWidths(ListView listView)
        {
            // Widths are not measured before the view is loaded. The flag stays set, so a later
            // LayoutUpdated retries.
            if (!listView.IsLoaded)
            {
                return;
            }

            var needMoreLayouting = false;

            if (GetAutoSizeColumnsForListView(listView))
            {
                needMoreLayouting = AutoSizeColumns(listView);
            }

            if (GetExpandLastColumnForListView(listView))
            {
                needMoreLayouting |= ExpandLastColumn(listView);
            }

            // Layout repeats until neither step moves a width by a whole pixel. For example, going
            // from 120.2 to 120.4 rounds to 120 both times and ends the loop.
            ListViewExtensions.LayoutNeededListViews[listView] = needMoreLayouting;
        }

        /// <summary>
        /// Autosizes the header columns for provided <see cref="ListView"/>
        /// </summary>
        /// <returns>True if AutoSizing causes side-effects to other controls within the parent <see cref="ListView"/></returns>
        private static bool AutoSizeColumns(ListView listView)
        {
            Logging.Logger.TraceInfo("ListViewExtensions: AutoSizeColumns");
            
            var gridView = listView.View as GridView;
            if (gridView == null || gridView.Columns.Count == 0)
            {
                return false;
            }

            var needMoreLayouting = false;

            foreach (GridViewColumn column in gridView.Columns)
            {
                var oldWidth = column.ActualWidth;

                // Pinning an auto width to its current ActualWidth and then resetting it to NaN
                // makes the GridViewColumn measure its content again.
                if (Double.IsNaN(column.Width))
                {
                    column.Width = column.ActualWidth;

                    Logging.Logger.TraceInfo("ListViewExtensions: AutoSizeColumns - column.ActualWidth = {0}", column.ActualWidth);
                }
                column.Width = Double.NaN;

                // Widths are compared after rounding to whole pixels, so sub-pixel jitter does not
                // request another pass.
                needMoreLayouting = Math.Round(oldWidth, 0) != Math.Round(column.ActualWidth, 0);
            }

            return needMoreLayouting;
        }

        /// <summary>
        /// Causes the last column in the header for the provided <see cref="ListView"/> to expand and fill any available space.
        /// </summary>
        /// <returns>True if column width has been adjusted since last value.</returns>
        private static bool ExpandLastColumn(ListView listView)
        {
            Logging.Logger.TraceInfo("ListViewExtensions: ExpandLastColumn");

            var gridView = listView.View as GridView;
            if (gridView == null || gridView.Columns.Count == 0)
            {
                return false;
            }

            var needMoreLayouting = false;

            // Find the space between all columns and the list view edge.
            var converter = new ListViewWidthConverter();
            // The converter supplies the width that lets the last column fill the remaining space.
            var widthValue = converter.Convert(listView, typeof(GridViewColumn), null, CultureInfo.CurrentCulture);

            // Set the last column.
            var lastColumn = gridView.Columns[gridView.Columns.Count - 1];

            var oldWidth = lastColumn.ActualWidth;
            Logging.Logger.TraceInfo("ListViewExtensions: ExpandLastColumn - last width is {0}", oldWidth);

            try
            {
                // A value that cannot be converted to double throws here. The catch then keeps the
                // last column's width and reports no further layout needed.
                var lastColumnWidth = Convert.ToDouble(widthValue);
                lastColumn.Width = lastColumnWidth;

                // A NaN width means auto-size and never requests another pass.
                needMoreLayouting = !Double.IsNaN(lastColumnWidth) && Math.Round(lastColumn.Width, 0) != Math.Round(oldWidth, 0);

                Logging.Logger.TraceInfo("ListViewExtensions: ExpandLastColumn - last width changed {0}, is now {1}", needMoreLayouting, lastColumn.Width);
            }
            catch (Exception)
            {
                Logging.Logger.TraceInfo("ListViewExtensions: ExpandLastColumn - last width unchanged as {0}", lastColumn.Width);
            }

            return needMoreLayouting;
        }
    }
}
