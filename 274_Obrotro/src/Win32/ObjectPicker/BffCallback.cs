namespace Obrotro.Win32.ObjectPicker;

using System;

/// <summary>
/// The BffCallback function is an application-defined function.
/// A dialog will call this function when the dialog is being initialized,
/// when the user changes the selection, and when a default button has been chosen.
/// You also use this function to install a hook procedure to customize the dialog box's built-in user interface.
/// </summary>
internal delegate int BffCallback(IntPtr hwnd, uint uMsg, IntPtr lParam, IntPtr rParam);
