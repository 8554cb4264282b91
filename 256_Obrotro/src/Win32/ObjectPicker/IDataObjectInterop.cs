/*
 * Redeclares the COM IDataObject interface so that GetData can write into a caller-supplied
 * STGMEDIUM pointer and return its HRESULT instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
namespace Obrotro.Win32.ObjectPicker
{
    #region IDataObjectInterop

    /// <summary>
    /// Member order must match the native method table, because removing or reordering a member
    /// shifts every later slot.
    /// </summary>
    [ComImport, Guid("0000010e-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDataObjectInterop
    {
        [PreserveSig]
        int GetData(ref FORMATETC pFormatEtc, IntPtr b);
        /// <summary>
        /// Without PreserveSig, a failing HRESULT here surfaces as an exception.
        /// </summary>
        void GetDataHere(ref FORMATETC pFormatEtc, ref STGMEDIUM b);
        [PreserveSig]
        int QueryGetData(ref FORMATETC pFormatEtc);
        [PreserveSig]
        int GetCanonicalFormatEtc(IntPtr a, IntPtr b);
        [PreserveSig]
        int SetData(IntPtr a, IntPtr b, int c);
        [PreserveSig]
        int EnumFormatEtc(uint a, IntPtr b);
        [PreserveSig]
        int DAdvise(IntPtr a, uint b, IntPtr c, ref uint d);
        [PreserveSig]
        int DUnadvise(uint a);
        [PreserveSig]
        int EnumDAdvise(IntPtr a);
    }

    #endregion
}
