namespace Obrotro.DeliveryServices.Framework.Install
{
    #region Namespaces
    using System;
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// The reference that an assembly cache install or uninstall is made under (null for none).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    class InstallReference
    {
        public Int32 cbSize;
        public Int32 flags;
        public Guid guidScheme;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String identifier;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String description;
    }
}
