using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Presentation.Converters;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.Extensions
{
    /// <summary>
    /// Caps each single-column child of a Grid to a percentage of the Grid's ActualWidth, taken
    /// from its column's MaxWidthPercent.
    /// </summary>
    public sealed class GridExtensions : DependencyObject
    {
        public static readonly DependencyProperty UseMaxWidthPercentsProperty;
        private const string UseMaxWidthPercentsPropertyName = "UseMaxWidthPercents";

        static GridExtensions()
        {
            UseMaxWidthPercentsProperty = DependencyProperty.RegisterAttached(UseMaxWidthPercentsPropertyName,
                typeof (bool), typeof (GridExtensions),
                new UIPropertyMetadata(false, OnUseMaxWidthPercentsPropertyChanged));
        }

        /// <summary>
        /// Gets a value indicating whether a populate a <see cref="Grid"/> control's percentage value columns.
        /// </summary>
        public static bool GetUseMaxWidthPercents(DependencyObject grid)
        {
            return (bool) grid.GetValue(UseMaxWidthPercentsProperty);
        }
        /// <summary>
        /// Sets a value indicating whether a populate a <see cref="Grid"/> control's percentage value columns.
        /// </summary>
        public static void SetUseMaxWidthPercents(DependencyObject grid, bool value)
        {
            grid.SetValue(UseMaxWidthPercentsProperty, value);
        }

        /// <summary>
        /// Only a Grid is accepted. The bindings are built once, when the Grid raises Initialized,
        /// using the property value at that moment.
        /// </summary>
        public static void OnUseMaxWidthPercentsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var grid = source as Grid;
            if (grid == null)
            {
                throw new ArgumentException(String.Format(Resources.ControlExtensions_Error_PropertyCanOnlyBeUsedWithControlInstancesOfType, UseMaxWidthPercentsPropertyName, typeof(Grid).FullName));
            }

            // The handler is attached on every change of the property, and each Initialized
            // removes one subscription.
            grid.Initialized += OnGridInitialized;
        }

        private static void OnGridInitialized(object sender, EventArgs e)
        {
            var grid = sender as Grid;
            if (grid == null) return;

            SetMaxWidthBindings(grid);

            // The handler detaches itself, so later layout passes do not rebuild the bindings.
            grid.Initialized -= OnGridInitialized;
        }

        private static void SetMaxWidthBindings(Grid grid)
        {
            // Build a dictionary of column indexes to maximum percent.
            var columnPercents = new Dictionary<int, double>();
            var useMaxWidthPercents = (bool)grid.GetValue(UseMaxWidthPercentsProperty);

            // This has one entry per ColumnDefinition. A child whose Grid.Column has no matching
            // definition is not in the dictionary, and is skipped below.
            for (var columnIndex = 0; columnIndex < grid.ColumnDefinitions.Count; columnIndex++)
            {
                var column = grid.ColumnDefinitions[columnIndex];
                var maxWidthPercent = (double) column.GetValue(ColumnDefinitionExtensions.MaxWidthPercentProperty);
                columnPercents.Add(columnIndex, maxWidthPercent);
            }

            foreach (UIElement child in grid.Children)
            {
                // we're only interested in things that occupy a single column.
                if (Grid.GetColumnSpan(child) > 1)
                {
                    // Spanning children have no single column percentage to apply.
                    continue;
                }
                var childElement = child as FrameworkElement;
                if (childElement == null)
                {
                    // MaxWidth exists only on FrameworkElement, so other UIElements are left
                    // alone.
                    continue;
                }
                var columnIndex = Grid.GetColumn(childElement);
                if (columnPercents.ContainsKey(columnIndex) && columnPercents[columnIndex] > 0.0)
                {
                    // A false value clears any earlier binding rather than leaving a stale cap.
                    if (useMaxWidthPercents == false)
                    {
                        // if we are yanked out of this view, remove the max width constraint.
                        childElement.SetBinding(FrameworkElement.MaxWidthProperty, (BindingBase)null);
                        continue;
                    }
                    // The Path set below replaces the path given to the constructor, so the
                    // binding tracks the Grid's ActualWidth and the converter turns it into a
                    // width using the column's percentage.
                    var maxWidthBinding = new Binding("MaxWidth")
                                              {
                                                  FallbackValue = childElement.ActualWidth, // use actual width.
                                                  Source = grid,
                                                  Path = new PropertyPath("ActualWidth"), // create the PropertyPath to ActualWidth on the Grid.
                                                  Converter = new PercentageConverter(),
                                                  ConverterParameter = columnPercents[columnIndex]
                                              };
                    // hook up a calculated MaxWidth for this column's control.
                    childElement.SetBinding(FrameworkElement.MaxWidthProperty, maxWidthBinding);
                }
            }
        }
    }
}
