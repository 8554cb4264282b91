/*
 * Holds an ordered list of columns that are matched by Name and read row by row by index. Adding a
 * column with a new name appends it. Adding one with an existing name replaces that column's
 * values. After every add or update, the list is passed through OrderedListHelper.OrderList and
 * reassigned. Exactly one column at a time can be marked as the identifier, which makes that
 * column reject duplicate values.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Utils;

namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    public class GridViewModel
    {
        public GridViewModel()
        {
            Columns = new List<GridColumnViewModel>();
        }

        public List<GridColumnViewModel> Columns { get; private set; }
        #region Methods
        /// <summary>
        /// Matches an existing column by Name. When a different instance with that name arrives,
        /// only its values are copied into the existing column; the existing column keeps its other
        /// properties and the incoming object is not stored. Passing the same instance again only
        /// triggers the reorder.
        /// </summary>
        public void AddUpdateColumn(GridColumnViewModel columnViewModel)
        {
            if (columnViewModel == null)
            {
                return;
            }

            // Search for an existing column model
            var columnIndex = Columns.FindIndex(col => col.Name.Equals(columnViewModel.Name));
            
            if (columnIndex  < 0)
            {
                // Add column if it doesnt exist
                Columns.Add(columnViewModel);
            }
            else
            {
                // Update the provided column with new values
                if (!ReferenceEquals(Columns[columnIndex], columnViewModel))
                {
                    Columns[columnIndex].AddValues(columnViewModel.GetValues());
                }
            }
            
            // Order the column as the values can be updated.
            Columns = OrderedListHelper.OrderList(Columns);
        }

        public List<string> GetRowData(int index)
        {
            if(index < 0)
            {
                return null;
            }
            // Picks the value at index from each column in order, using an empty string for
            // columns that are too short. For example, with columns holding 3 and 1 values, index
            // 2 gives the third value and an empty string.
            return Columns.Select(column => index < column.ValuesCount ? column.GetValueAt(index) : string.Empty).ToList();
        }

        public void ResetColumns()
        {
            // Clears the current list in place, so any other reference to this same list instance
            // also sees it empty; no notification is raised.
            Columns.Clear();
        }

        /// <summary>
        /// An unknown or empty name leaves every flag as it was. Otherwise all flags are cleared
        /// and only the named column is marked. Values already in that column are not checked for
        /// duplicates.
        /// </summary>
        public void SetIdentityColumn(string columnName)
        {
            var columnIndex = FindColumnIndex(columnName);
            if (columnIndex < 0)
            {
                return;
            }

            // Reset all columns to no identifier
            foreach (var column in Columns)
            {
                column.IsIdentifier = false;
            }

            // Set the identity column
            Columns[columnIndex].IsIdentifier = true;
        }

        public GridColumnViewModel GetIdentityColumn()
        {
            // Returns null when no column is marked.
            return Columns.FirstOrDefault(column => column.IsIdentifier);
        }

        public GridColumnViewModel FindColumn(string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                return null;
            }

            return Columns.Find(col => col.Name.Equals(columnName));
        }

        public int FindColumnIndex(string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                return -1;
            }

            return Columns.FindIndex(col => col.Name.Equals(columnName));
        }
        #endregion
    }
}
