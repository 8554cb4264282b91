/*
 * Bit flags combined with bitwise OR to configure the query window. No member uses bit 8, so
 * SAVEQUERYONOK is 1 << 9, which is 512.
 */
namespace Obrotro.Win32.ObjectPicker
{
    #region OpenQueryWindowFlags

    [System.Flags]
    internal enum OpenQueryWindowFlags
    {
        OKCANCEL = (1 << 0),
        DEFAULTFORM = (1 << 1),
        SINGLESELECT = (1 << 2),
        LOADQUERY = (1 << 3),
        REMOVESCOPES = (1 << 4),
        REMOVEFORMS = (1 << 5),
        ISSUEONOPEN = (1 << 6),
        SHOWOPTIONAL = (1 << 7),
        SAVEQUERYONOK = (1 << 9),
        HIDEMENUS = (1 << 10),
        HIDESEARCHUI = (1 << 11)
    }

    #endregion
}
