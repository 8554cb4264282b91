using System;

namespace Obrotro.Console.CommonControls.ListControls
{
    /// <summary>
    /// Directions for sorting items
    /// </summary>
    public enum SortDirection
    {
        /// <summary>
        /// No direction.
        /// </summary>
        None = 0,
        /// <summary>
        /// Asc - Sorting from A - Z or 0 - 9
        /// </summary>
        Ascending,
        /// <summary>
        /// Desc - Sorting from Z - A or 9 - 0
        /// </summary>
        Descending
    }
}
