using System;
using System.Runtime.InteropServices;

namespace Obrotro.Win32.ObjectPicker
{
    #region OpenQueryWindow
    /// <summary>
    /// The OPENQUERYWINDOW structure that ICommonQuery.OpenQueryWindow takes: the query handler
    /// and the form to open it with. cbStruct must hold the marshaled size of the structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct OpenQueryWindow
    {
        public int cbStruct;
        public OpenQueryWindowFlags dwFlags;
        public Guid clsidHandler;
        public IntPtr pHandlerParameters;
        public Guid clsidDefaultForm;
        public IntPtr pPersistQuery;
        public IntPtr pFormParameters;
    }
    #endregion
}
