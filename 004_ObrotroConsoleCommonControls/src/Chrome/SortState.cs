#region Using directives

using System;

#endregion

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Sort state for table headers.
    /// </summary>
    public enum SortState
    {
        /// <summary>
        /// Not sorted.
        /// </summary>
        Unsorted = 0,

        /// <summary>
        /// Sorted ascending
        /// </summary>
        Ascending,

        /// <summary>
        /// Sorted descending
        /// </summary>
        Descending,
    }
}
