/*
 * Declares the msi.dll entry points that the wrapper calls through P/Invoke, and the native
 * constants those calls take and return. Every MSIHANDLE travels as an int, and each handle an
 * import hands out has to be released with MsiCloseHandle. A database is opened first, then a view
 * on it; the view is executed and its records fetched one at a time, and the view is closed before
 * its handle goes. Calls that fill a StringBuilder take its capacity through a ref count and
 * report the needed length when it is too small.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using T = System.Runtime.InteropServices.ComTypes;

namespace Obrotro.WindowsInstaller
{
    /// <summary>
    /// The Windows Installer (msi.dll) calls that the wrapper makes. Handles are MSIHANDLE values
    /// (32 bit); strings go through the character set of the platform.
    /// </summary>
    internal static class UnsafeNativeMethods
    {
        /// <summary>
        /// Every import binds to this one module name, so all of them are resolved from the same
        /// loaded library.
        /// </summary>
        private const string MsiDll = "msi.dll";

        /// <summary>
        /// The Win32 codes the imports return: MORE_DATA means the buffer was too small and the
        /// count now holds the needed length. NO_MORE_ITEMS ends an enumeration or a fetch loop.
        /// SUCCESS_REBOOT_REQUIRED is a success that asks for a restart.
        /// </summary>
        internal enum ERROR
        {
            SUCCESS = 0,
            INVALID_HANDLE = 6,
            MORE_DATA = 234,
            NO_MORE_ITEMS = 259,
            SUCCESS_REBOOT_REQUIRED = 3010,
        }

        internal enum INSTALLSTATE
        {
            INSTALLSTATE_LOCAL = 3,
            INSTALLSTATE_DEFAULT = 5,
        }

        [Flags]
        internal enum INSTALLUILEVEL
        {
            INSTALLUILEVEL_DEFAULT = 1,
        }

        /// <summary>
        /// Bits for MsiEnableLog's dwLogMode, which are OR-ed together and passed as an int;
        /// Error|Warning gives 2|4 = 6. PROPERTYDUMP (bit 10) is declared after COMMONDATA (bit
        /// 11), so the order of the list is not the order of the bits.
        /// </summary>
        [Flags]
        internal enum INSTALLLOGMODE
        {
            INSTALLLOGMODE_FATALEXIT = 1 << 0,
            INSTALLLOGMODE_ERROR = 1 << 1,
            INSTALLLOGMODE_WARNING = 1 << 2,
            INSTALLLOGMODE_USER = 1 << 3,
            INSTALLLOGMODE_INFO = 1 << 4,
            INSTALLLOGMODE_OUTOFDISKSPACE = 1 << 7,
            INSTALLLOGMODE_ACTIONSTART = 1 << 8,
            INSTALLLOGMODE_ACTIONDATA = 1 << 9,
            INSTALLLOGMODE_COMMONDATA = 1 << 11,
            INSTALLLOGMODE_PROPERTYDUMP = 1 << 10,
            INSTALLLOGMODE_VERBOSE = 1 << 12,
            INSTALLLOGMODE_EXTRADEBUG = 1 << 13,
            INSTALLLOGMODE_LOGONLYONERROR = 1 << 14,
        }

        /// <summary>
        /// The message type sits in the high byte of the handler's messageType, and the lower bits
        /// carry message box flags. An error with an error icon arrives as 0x01000000 | 0x10 =
        /// 0x01000010, so the type must be masked out with 0xFF000000 before comparing.
        /// </summary>
        internal enum INSTALLMESSAGE
        {
            INSTALLMESSAGE_FATALEXIT = 0x00000000,
            INSTALLMESSAGE_ERROR = 0x01000000,
            INSTALLMESSAGE_WARNING = 0x02000000,
            INSTALLMESSAGE_USER = 0x03000000,
            INSTALLMESSAGE_INFO = 0x04000000,
            INSTALLMESSAGE_OUTOFDISKSPACE = 0x07000000,
            INSTALLMESSAGE_ACTIONSTART = 0x08000000,
            INSTALLMESSAGE_ACTIONDATA = 0x09000000,
            INSTALLMESSAGE_PROGRESS = 0x0A000000,
            INSTALLMESSAGE_COMMONDATA = 0x0B000000,
            INSTALLMESSAGE_INITIALIZE = 0x0C000000,
            INSTALLMESSAGE_TERMINATE = 0x0D000000,
        }

        internal enum MSICOLINFO
        {
            MSICOLINFO_NAMES = 0,
            MSICOLINFO_TYPES = 1,
        }

        /// <summary>
        /// What MsiDatabaseIsTablePersistent returns: TRUE for a stored table, FALSE for a
        /// temporary one, NONE when no such table exists, ERROR for a bad argument.
        /// </summary>
        internal enum MSICONDITION
        {
            MSICONDITION_FALSE = 0,
            MSICONDITION_TRUE = 1,
            MSICONDITION_NONE = 2,
            MSICONDITION_ERROR = 3,
        }

        internal enum MSIDBERROR
        {
            MSIDBERROR_MOREDATA = -2,
        }

        internal enum MSIDBSTATE
        {
            MSIDBSTATE_ERROR = -1,
            MSIDBSTATE_READ = 0,
            MSIDBSTATE_WRITE = 1,
        }

        internal enum MSIMODIFY
        {
            MSIMODIFY_REFRESH = 0,
        }

        /// <summary>
        /// The type in puiDataType tells which output of MsiSummaryInfoGetProperty holds the value.
        /// VT_I2 and VT_I4 use the integer, VT_LPSTR uses the string buffer, VT_FILETIME uses the
        /// FILETIME, and VT_EMPTY means the property is not set.
        /// </summary>
        internal enum VARENUM
        {
            VT_EMPTY = 0,
            VT_I2 = 2,
            VT_I4 = 3,
            VT_LPSTR = 30,
            VT_FILETIME = 64,
        }

        /// <summary>
        /// The engine calls back on its own thread for each message. The managed delegate has to
        /// stay referenced for as long as it is registered, or the collector may free it while
        /// native code still calls it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
        internal delegate int INSTALLUI_HANDLER(IntPtr context, int messageType, string message);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiInstallProduct(string szPackagePath, string szCommandLine);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiConfigureProductEx(string szProduct, int iInstallLevel, INSTALLSTATE eInstallState, string szCommandLine);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiEnableLog(int dwLogMode, string szLogFile, int dwLogAttributes);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern INSTALLSTATE MsiQueryProductState(string szProduct);

        /// <summary>
        /// pcchValueBuf goes in as the capacity in characters and comes back as the value's length
        /// without the terminator. A 10-character value with capacity 5 returns MORE_DATA and a
        /// count of 10, so the retry needs 11.
        /// </summary>
        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiGetProductInfo(string szProduct, string szProperty, StringBuilder lpValueBuf, ref int pcchValueBuf);

        /// <summary>
        /// iProductIndex counts from 0 until NO_MORE_ITEMS, and lpProductBuf must hold a
        /// 38-character GUID plus its terminator.
        /// </summary>
        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiEnumRelatedProducts(string lpUpgradeCode, int dwReserved, int iProductIndex, StringBuilder lpProductBuf);

        /// <summary>
        /// Returns the handler that was set before, so the caller can put it back when done.
        /// </summary>
        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern INSTALLUI_HANDLER MsiSetExternalUI(INSTALLUI_HANDLER puiHandler, int dwMessageFilter, IntPtr pvContext);

        [DllImport(MsiDll)]
        internal static extern INSTALLUILEVEL MsiSetInternalUI(INSTALLUILEVEL dwUILevel, ref IntPtr phWnd);

        [DllImport(MsiDll)]
        internal static extern int MsiCloseHandle(int hAny);

        /// <summary>
        /// szPersist is an IntPtr because the engine accepts either an output path or a
        /// small-integer open mode in that slot.
        /// </summary>
        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiOpenDatabase(string szDatabasePath, IntPtr szPersist, out int phDatabase);

        [DllImport(MsiDll)]
        internal static extern MSIDBSTATE MsiGetDatabaseState(int hDatabase);

        /// <summary>
        /// Changes made through the handle are kept only by this call; closing the handle without a
        /// commit discards them.
        /// </summary>
        [DllImport(MsiDll)]
        internal static extern int MsiDatabaseCommit(int hDatabase);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiDatabaseOpenView(int hDatabase, string szQuery, out int phView);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiDatabaseApplyTransform(int hDatabase, string szTransformFile, int iErrorConditions);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiCreateTransformSummaryInfo(int hDatabase, int hDatabaseReference, string szTransformFile, int iErrorConditions, int iValidation);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiDatabaseExport(int hDatabase, string szTableName, string szFolderPath, string szFileName);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiDatabaseImport(int hDatabase, string szFolderPath, string szFileName);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiDatabaseGenerateTransform(int hDatabase, int hDatabaseReference, string szTransformFile, int iReserved1, int iReserved2);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiDatabaseGetPrimaryKeys(int hDatabase, string szTableName, out int phRecord);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern MSICONDITION MsiDatabaseIsTablePersistent(int hDatabase, string szTableName);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiDatabaseMerge(int hDatabase, int hDatabaseMerge, string szTableName);

        /// <summary>
        /// Passing 0 for uiUpdateCount opens the stream read-only; a positive count lets that many
        /// properties be changed and then saved with MsiSummaryInfoPersist.
        /// </summary>
        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiGetSummaryInformation(int hDatabase, string szDatabasePath, int uiUpdateCount, out int phSummaryInfo);

        [DllImport(MsiDll)]
        internal static extern int MsiSummaryInfoGetPropertyCount(int hSummaryInfo, out int puiPropertyCount);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiSummaryInfoGetProperty(int hSummaryInfo, int uiProperty, out int puiDataType, out int piValue, out T.FILETIME pftValue, StringBuilder szValueBuf, ref int pcchValueBuf);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiSummaryInfoSetProperty(int hSummaryInfo, int uiProperty, int uiDataType, int iValue, ref T.FILETIME pftValue, string szValue);

        [DllImport(MsiDll)]
        internal static extern int MsiSummaryInfoPersist(int hSummaryInfo);

        [DllImport(MsiDll)]
        internal static extern int MsiViewExecute(int hView, int hRecord);

        /// <summary>
        /// Only valid after MsiViewExecute. Each fetch yields a new record handle to close, and
        /// NO_MORE_ITEMS follows the last row.
        /// </summary>
        [DllImport(MsiDll)]
        internal static extern int MsiViewFetch(int hView, ref int phRecord);

        [DllImport(MsiDll)]
        internal static extern int MsiViewClose(int hView);

        [DllImport(MsiDll)]
        internal static extern int MsiViewGetColumnInfo(int hView, MSICOLINFO eColumnInfo, out int phRecord);

        /// <summary>
        /// Reports which column failed after a validating Modify; MOREDATA means the column name
        /// did not fit pcchBuf.
        /// </summary>
        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern MSIDBERROR MsiViewGetError(int hView, StringBuilder szColumnNameBuffer, ref int pcchBuf);

        [DllImport(MsiDll)]
        internal static extern int MsiViewModify(int hView, MSIMODIFY eModifyMode, int hRecord);

        /// <summary>
        /// Returns the handle itself, or 0 on failure. Fields are numbered 1 to cParams, and field
        /// 0 is the format field.
        /// </summary>
        [DllImport(MsiDll)]
        internal static extern int MsiCreateRecord(int cParams);

        [DllImport(MsiDll)]
        internal static extern int MsiRecordGetFieldCount(int hRecord);

        [DllImport(MsiDll)]
        internal static extern bool MsiRecordIsNull(int hRecord, int iField);

        /// <summary>
        /// A null or non-integer field comes back as int.MinValue (MSI_NULL_INTEGER), not as an
        /// error code.
        /// </summary>
        [DllImport(MsiDll)]
        internal static extern int MsiRecordGetInteger(int hRecord, int iField);

        [DllImport(MsiDll)]
        internal static extern int MsiRecordSetInteger(int hRecord, int iField, int iValue);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiRecordGetString(int hRecord, int iField, StringBuilder szValueBuf, ref int pcchValueBuf);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiRecordSetString(int hRecord, int iField, string szValue);

        [DllImport(MsiDll, CharSet = CharSet.Auto)]
        internal static extern int MsiRecordSetStream(int hRecord, int iField, string szFilePath);

        /// <summary>
        /// Reads the stream in order, so repeated calls continue where the last one stopped;
        /// pcbDataBuf is counted in bytes.
        /// </summary>
        [DllImport(MsiDll)]
        internal static extern int MsiRecordReadStream(int hRecord, int iField, IntPtr szDataBuf, ref int pcbDataBuf);

        [DllImport(MsiDll)]
        internal static extern int MsiRecordDataSize(int hRecord, int iField);

        [DllImport(MsiDll)]
        internal static extern int MsiRecordClearData(int hRecord);
    }
}
