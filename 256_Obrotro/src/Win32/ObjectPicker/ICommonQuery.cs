/*
 * COM import of the common query interface. PreserveSig makes OpenQueryWindow return its raw
 * HRESULT, and the results come back as a data object.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Win32.ObjectPicker
{
    [ComImport, Guid("ab50dec0-6f1d-11d0-a1c4-00aa00c16e65"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICommonQuery
    {
        [PreserveSig]
        int OpenQueryWindow(IntPtr hwdnParent, ref OpenQueryWindow pQueryWnd, out IDataObject ppDataObj);
    }
}
