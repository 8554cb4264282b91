/*
 * Holds one string constant that names a clipboard format for directory selection lists.
 */
namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Static, so the constant is reached through the type name alone.
    /// </summary>
    internal static class ClipboardFormat
    {
        /// <summary>
        /// CFSTR_DSOP_DS_SELECTION_LIST
        /// </summary>
        public const string CFSTR_Dsop_DS_SELECTION_LIST = "CFSTR_Dsop_DS_SELECTION_LIST";
    }
}
