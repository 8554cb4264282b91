using System;

namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Represents the callback method that implements the optional filter for objects displayed in the dialog box. The local computer object always passes the filter, regardless of the implementation.
    /// </summary>
    /// <param name="hwnd">Window handle to the dialog box.</param>
    /// <param name="uMsg">Callback message.</param>
    /// <param name="lParam">
    /// Zero for all messages except BFFM_SELCHANGED and BFFM_VALIDATEFAILED. 
    /// For the BFFM_SELCHANGED message, lParam is the address of the item identifier list (PIDL) for the object in the <see cref="DsBrowseInfo.RootPath"/> member. 
    /// For the BFFM_VALIDATEFAILED message, lParam is the address of a null-terminated string representing the object or target (that is, the item typed in the edit control) that could not be validated.
    /// </param>
    /// <param name="rParam">Optional parameter dependent on uMsg.</param>
    /// <returns>Returns zero to filter the object, a non-zero value to enable it.</returns>
    internal delegate int BffCallback(IntPtr hwnd, uint uMsg, IntPtr lParam, IntPtr rParam);
}
