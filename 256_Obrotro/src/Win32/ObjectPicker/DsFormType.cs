using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Specifies types of pages.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="Ds")]
    public enum DsFormType
    {
        /// <summary>
        /// No page type.
        /// </summary>
        None = 0,

        /// <summary>
        /// Directory object display page.
        /// </summary>
        Objects = 1,

        /// <summary>
        /// People display page.
        /// </summary>
        People = 2,

        /// <summary>
        /// Printer display page.
        /// </summary>
        Printer = 3,

        /// <summary>
        /// Computer display page.
        /// </summary>
        Computer = 4,

        /// <summary>
        /// Volume display page.
        /// </summary>
        Volume = 5,

        /// <summary>
        /// Specifies the "browse container only" display page.
        /// </summary>
        Container = 6,

        /// <summary>
        /// Advanced search page.
        /// </summary>
        Advanced = 7,
    }
}
