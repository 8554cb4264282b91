/*
 * Named COM status codes typed as signed int, so results from PreserveSig methods can be compared
 * with them directly.
 */
namespace Obrotro.Win32.ObjectPicker
{
    #region HRESULTs constants

    internal static class HRESULT
    {
        /// <summary>
        /// unchecked lets hex values above int.MaxValue, such as 0x80004001, wrap to negative ints,
        /// because failure codes have the high bit set.
        /// </summary>
        public const int
            S_OK = unchecked((int)0x00000000),
            S_FALSE = unchecked((int)0x00000001),
            E_NOTIMPL = unchecked((int)0x80004001),
            E_UNEXPECTED = unchecked((int)0x8000FFFF),
            DV_E_FORMATETC = unchecked((int)0x80040064),
            DV_E_TYMED = unchecked((int)0x80040069),
            DV_E_DVASPECT = unchecked((int)0x8004006B),
            E_INVALIDARG = unchecked((int)0x80070057),
            E_OUTOFMEMORY = unchecked((int)0x8007000E);
    }

    #endregion
}
