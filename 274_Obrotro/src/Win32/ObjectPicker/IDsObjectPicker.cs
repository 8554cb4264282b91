namespace Obrotro.Win32.ObjectPicker;

using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// Displays the Select Users, Computers, or Groups dialog box, which provides a way to select user, group, computer, or other objects from a directory service.
/// The Select Users, Computers, or Groups dialog box is a modal dialog box.
/// The caller of the Select Users, Computers, or Groups dialog box can use it for a single selection or a multiple selection.
/// If the member is allowed more than one selection, the user can select more than one object.
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7")]
internal interface IDsObjectPicker
{
    /// <summary>
    /// The Initialize member function initializes an object that is the Select Users, Computers, or Groups dialog box.
    /// </summary>
    /// <param name="pInitInfo">Pointer to a DSOP_INIT_INFO structure that contains initialization information that the object uses when it is initialized.</param>
    /// <returns>If this member function succeeds, it returns S_OK if successful or an OLE-defined error code. Otherwise, it returns a standard error code.</returns>
    [PreserveSig]
    int Initialize(ref Dsop_INIT_INFO pInitInfo);

    /// <summary>
    /// The InvokeDialog member function invokes the Select Users, Computers, or Groups dialog box.
    /// </summary>
    /// <param name="hwnd">Window handle of the parent window for the Select Users, Computers, or Groups dialog box.</param>
    /// <param name="lpDataObject">Address of a pointer that receives the IDataObject interface pointer of an object. The returned data object contains the user's selection.</param>
    /// <returns>If this member function succeeds, it returns S_OK if successful or an OLE-defined error code. Otherwise, it returns a standard error code.</returns>
    [PreserveSig]
    int InvokeDialog(
        IntPtr hwnd,
        out IDataObjectInterop lpDataObject);
}
