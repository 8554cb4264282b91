using System;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.GroupPolicy.Utilities
{
    /// <summary>
    /// Indicates which kinds of changes a live collection follows.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    [Flags]
    public enum LiveMode
    {
        /// <summary>
        /// No changes are followed.
        /// </summary>
        None = 0,

        /// <summary>
        /// Changes to the contents of the items are followed.
        /// </summary>
        ItemContents = 1,

        /// <summary>
        /// Changes to the contents of the collection are followed.
        /// </summary>
        CollectionContents = 2,

        /// <summary>
        /// Changes to both items and collection are followed.
        /// </summary>
        Full = 3
    }
}
