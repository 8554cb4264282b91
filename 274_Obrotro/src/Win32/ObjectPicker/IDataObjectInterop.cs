using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Obrotro.Win32.ObjectPicker;

/// <summary>
/// An ActiveX data object
/// https://learn.microsoft.com/en-us/windows/win32/api/objidl/nn-objidl-idataobject
/// https://learn.microsoft.com/en-us/openspecs/windows_protocols/ms-oleds/f0f6eddd-4e12-422a-9a12-2caaba7dd5c5
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("0000010e-0000-0000-C000-000000000046")]
internal interface IDataObjectInterop
{
    /// <summary>
    /// PreserveSig returns the HRESULT as the int result instead of throwing, so callers must check
    /// it themselves; the medium is a raw pointer the caller allocates and releases.
    /// </summary>
    [PreserveSig]
    int GetData(ref FORMATETC pFormatEtc, IntPtr pMedium);

    /// <summary>
    /// Has no PreserveSig, so a failing HRESULT is thrown as an exception.
    /// </summary>
    void GetDataHere(
        ref FORMATETC pFormatEtc, // [in] FORMATETC *pformatetc
        ref STGMEDIUM pMedium // [in, out] STGMEDIUM *pmedium
    );

    /// <summary>
    /// Can be called before GetData to check that a format is available without fetching it.
    /// </summary>
    [PreserveSig]
    int QueryGetData(ref FORMATETC pFormatEtc);

    [PreserveSig]
    int GetCanonicalFormatEtc( // [out] HRESULT
        IntPtr pFormatEtcIn, // [in] FORMATETC *pformatectIn
        IntPtr pFormatEtcOut // [out] FORMATETC *pformatetcOut
    );

    [PreserveSig]
    int SetData( // [out] HRESULT
        IntPtr pFormatEtc, // [in] FORMATETC *pformatetc
        IntPtr pMedium, // [in] STGMEDIUM *pmedium
        int fRelease // [in] BOOL fRelease
    );

    [PreserveSig]
    int EnumFormatEtc( // [out] HRESULT  
        uint dwDirection, // [in] DWORD dwDirection
        IntPtr ppEnumFormatEtc // [out] IEnumFORMATETC **ppenumFormatEtc
    );

    [PreserveSig]
    int DAdvise( // [out] HRESULT
        IntPtr pFormatEtc, // [in] FORMATETC *pformatetc
        uint advf, // [in] DWORD advf
        IntPtr pAdvSink, // [in] IAdviseSink *pAdvSink
        ref uint pdwConnection // [out] DWORD *pdwConnection            
    );

    [PreserveSig]
    int DUnadvise( // [out] HRESULT  
        uint dwConnection // [in] DWORD dwConnection
    );

    [PreserveSig]
    int EnumDAdvise( // [out] HRESULT
        IntPtr ppEnumAdvise // [out] IEnumSTATDATA **ppenumAdvise
    );
}
