namespace Obrotro.Win32.ObjectPicker;

using System;

/// <summary>
/// Bit flags; comments give the meaning of a set bit against a clear one.
/// </summary>
[Flags]
internal enum OpenQueryWindowFlags
{
    OKCANCEL = 0x1,
    DEFAULTFORM = 0x2,
    SINGLESELECT = 0x4,
    LOADQUERY = 0x8,
    REMOVESCOPES = 0x10, // 0 to display browseable scopes, 1 to hide scopes
    REMOVEFORMS = 0x20, // 0 to display advanced page, 1 to hide the pageentirely
    ISSUEONOPEN = 0x40, // 1 to execute query on open
    SHOWOPTIONAL = 0x80, // 1 to show optional row in Find Users page
    /// <summary>
    /// 0x100 is not defined here, so the values skip from 0x80 to 0x200.
    /// </summary>
    SAVEQUERYONOK = 0x200,
    HIDEMENUS = 0x400,
    HIDESEARCHUI = 0x800    // 1 to hide all UI
}
