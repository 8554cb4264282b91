/*
 * Holds the clipboard format name used to ask a data object for the picker's selection list.
 */
namespace Obrotro.Win32.ObjectPicker;

internal static class ClipboardFormat
{
    public const string CFSTR_Dsop_DS_SELECTION_LIST = "CFSTR_Dsop_DS_SELECTION_LIST";
}
