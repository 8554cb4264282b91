/*
 * Turns a column-oriented GridViewModel into row objects for display and tracks the selected row.
 * SetGrid stores the grid and assigns its column list to Items, whose setter rebuilds
 * ColumnHeaders and DisplayItems and then raises notifications. Rows are built by index, so row i
 * holds the i-th value of every column. That index link lets SetSelectedItem map a value's
 * position in a column straight to a row. SetGrid must run first, because the row building and
 * selection lookup read the stored grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    public class GridControlViewModel : INotifyPropertyChanged
    {
        private GridItemsViewModel selectedItem;
        private double minimumWidthForColumns;
        private IList<GridColumnViewModel> items = new List<GridColumnViewModel>();
        private List<GridItemsViewModel> displayItems = new List<GridItemsViewModel>();
        private readonly List<string> columnHeaders = new List<string>();

        public GridControlViewModel(double minimumWidthForColumns)
        {
            MinimumWidthForColumns = minimumWidthForColumns;
        }

        #region Properties

        /// <summary>
        /// Raises a notification on every set, even when the value is unchanged.
        /// </summary>
        public double MinimumWidthForColumns
        {
            get { return minimumWidthForColumns; }
            private set
            {
                minimumWidthForColumns = value;
                InvokePropertyChanged("MinimumWidthForColumns");
            }
        }

        /// <summary>
        /// Finds the column's position by exact name match in ColumnHeaders and reads that position
        /// in the selected row. It returns an empty string when nothing is selected, the name is
        /// not a header, or the row is shorter than that position. With any headers present,
        /// columnName must be non-null, since Equals is called on it.
        /// </summary>
        public string GetSelectedItemValue(string columnName)
        {
            if (SelectedDisplayItem == null)
            {
                return string.Empty;
            }

            var columnIndex = -1;
            for (var index = 0; index < ColumnHeaders.Count; index++)
            {
                if (columnName.Equals(ColumnHeaders[index]))
                {
                    columnIndex = index;
                    break;
                }
            }

            if (columnIndex < 0 || SelectedDisplayItem.DisplayPropertyValues.Count <= columnIndex)
            {
                return string.Empty;
            }

            return SelectedDisplayItem.DisplayPropertyValues[columnIndex];
        }

        public IList<GridColumnViewModel> Items 
        { 
            get 
            {
                return items;
            } 
            // Rebuilds headers and rows before raising notifications, so listeners reading
            // ColumnHeaders or DisplayItems in their handlers get the new content.
            private set
            {
                items = value;
                SetDisplayItems();
                InvokePropertyChanged("ColumnHeaders");
                InvokePropertyChanged("DisplayItems");
                InvokePropertyChanged("Items");
            } 
        }

        public GridItemsViewModel SelectedDisplayItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (selectedItem != value)
                {
                    selectedItem = value;
                    InvokePropertyChanged("SelectedDisplayItem");
                }
            }
        }

        /// <summary>
        /// Always the same list instance; SetDisplayItems clears and refills it, and the Items
        /// setter raises its notification.
        /// </summary>
        public List<string> ColumnHeaders
        {
            get
            {
                return columnHeaders;
            }
        }

        public List<GridItemsViewModel> DisplayItems
        {
            get
            {
                return displayItems;
            }
            // Raises no notification itself; the Items setter raises DisplayItems after replacing
            // the list.
            set
            {
                displayItems = value;
            }
        }

        public Dispatcher Dispatcher { get; set; }

        private GridViewModel Grid { get; set; }

        #endregion

        #region Methods

        public void SetGrid(GridViewModel grid)
        {
            if (grid == null || grid.Columns == null)
            {
                return;
            }

            Grid = grid;
            Items = Grid.Columns;
        }

        /// <summary>
        /// The row count comes from the first column's value count, and GetRowData pads shorter
        /// columns with empty strings. For example, column A holds a1, a2, a3 and column B holds
        /// b1, b2: that gives three rows, the last being a3 and an empty string. Values past the
        /// first column's count are not shown. The old row list is emptied in place before a new
        /// list replaces it.
        /// </summary>
        private void SetDisplayItems()
        {
            columnHeaders.Clear();
            displayItems.Clear();

            if (Items.Count == 0)
                return;

            var gridItems = new List<GridItemsViewModel>();

            foreach (var columns in Items)
            {
                columnHeaders.Add(columns.Name);
            }

            var columCount = Items[0].ValuesCount;
            for (var index = 0; index < columCount; index++)
            {
                var gridItemsModel = new GridItemsViewModel(Grid.GetRowData(index));
                gridItems.Add(gridItemsModel);
            }
            DisplayItems = gridItems;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void InvokePropertyChanged([Localizable(false)] string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Looks up the column by name in the grid and finds the first index of the value there,
        /// using exact, case-sensitive matching. That index selects the row at the same position.
        /// If the column or value is missing, or either argument is null or empty, the current
        /// selection stays as it was.
        /// </summary>
        public void SetSelectedItem(string columnName, string columnValue)
        {
            if (string.IsNullOrEmpty(columnName) || string.IsNullOrEmpty(columnValue))
            {
                return;
            }

            // Find column where value will get search
            var columnIndex = Grid.Columns.FindIndex(col => col.Name.Equals(columnName));

            // find value in provided column
            var itemIndex = -1;
            if (columnIndex >= 0)
            {
                itemIndex = Grid.Columns[columnIndex].IndexOf(columnValue);
            }

            // Set the selected item
            if (itemIndex >= 0)
            {
                SelectedDisplayItem = DisplayItems[itemIndex];
            }
        }

        #endregion
    }
}
