namespace Obrotro.DeliveryServices.Framework.Install
{
    #region Namespaces

    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    using Obrotro.DeliveryServices.Framework.Properties;

    using Trace = System.Diagnostics.Trace;
    #endregion

    [StructLayout(LayoutKind.Sequential)]
    struct AssemblyInfo
    {
        public Int32 cbAssemblyInfo;
        public Int32 assemblyFlags;
        public Int64 assemblySizeInKB;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String currentAssemblyPath;
        public Int32 cchBuf;
    }
}
