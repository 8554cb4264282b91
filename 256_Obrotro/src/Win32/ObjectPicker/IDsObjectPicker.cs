/*
 * COM interface of the directory object picker. Initialize takes the setup structure by reference,
 * and InvokeDialog shows the picker and hands back the selections through IDataObjectInterop.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Win32.ObjectPicker
{
    // See http://msdn.microsoft.com/library/default.asp?url=/library/en-us/security/security/idsobjectpicker.asp:
    [ComImport, Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDsObjectPicker
    {
        [PreserveSig]
        int Initialize(ref Dsop_INIT_INFO pInitInfo);
        /// <summary>
        /// Returns the raw HRESULT, and S_FALSE means the user cancelled.
        /// </summary>
        [PreserveSig]
        int InvokeDialog(
            IntPtr hwnd,
            out IDataObjectInterop lpDataObject);
    }
}
