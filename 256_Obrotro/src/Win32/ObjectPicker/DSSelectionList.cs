using System.Runtime.InteropServices;

namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Returns the information that the user selected in the dialog box.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSSelectionList
    {
        /// <summary>
        /// A <see langword="uint"/> that contains the number of selected items, indicating the number of elements in the aDsSelection array.
        /// </summary>
        public uint cItems;

        /// <summary>
        /// A <see langword="uint"/> that contains the number of attributes requested, indicating the number of columns selected in the dialog box.
        /// </summary>
        public uint cFetchedAttributes;

        /// <summary>
        /// An array of <see cref="DSSelection"/> structures that contains information about the selected objects in the cItems element. This information includes the name, ADsPath, class, User Principal Name (UPN), location, and other requested attributes.
        /// </summary>
        public DSSelection[] aDsSelection;
    }
}
