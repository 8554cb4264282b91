namespace Obrotro.Win32.ObjectPicker;

internal static class HRESULT
{
    /// <summary>
    /// S_FALSE counts as success too, so a test for exactly S_OK treats it as failure.
    /// </summary>
    public const int S_OK = 0;
    public const int S_FALSE = 1;
    /// <summary>
    /// unchecked is needed because these high-bit values do not fit in a positive int; each becomes
    /// a negative int.
    /// </summary>
    public const int E_NOTIMPL = unchecked((int)0x80004001L);
    public const int E_UNEXPECTED = unchecked((int)0x8000FFFFL);

    // standard OLE error codes

    /// <summary>
    /// The FORMATETC structure was not consistent with itself.
    /// A likely cause is because the request was for an illegal clipboard format, such as CFSTR_DSOBJECTNAMES rather than CFSTR_DSOP_DS_SELECTION_LIST.
    /// Another cause is specifying a COM clipboard format rather than an object picker format.
    /// </summary>
    public const int DV_E_FORMATETC = unchecked((int)0x80040064L);
    public const int DV_E_TYMED = unchecked((int)0x80040069L);
    public const int DV_E_DVASPECT = unchecked((int)0x8004006BL);

    /// <summary>
    /// The 0x8007 prefix marks a Win32 error code wrapped as an HRESULT.
    /// </summary>
    public const int E_INVALIDARG = unchecked((int)0x80070057L);
    public const int E_OUTOFMEMORY = unchecked((int)0x8007000EL);
}
