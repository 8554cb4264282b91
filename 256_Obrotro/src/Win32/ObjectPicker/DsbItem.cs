using System.Runtime.InteropServices;

namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Contains information about the item.
    /// If an item is not present on the path, this structure is null except for the size value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DsbItem
    {
        /// <summary>
        /// The size of the DsbItem structure.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public int Size;

        /// <summary>
        /// The ADSI path of the item, including the OLE DS provider and the server name to bind with.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string AdsPath;

        /// <summary>
        /// The object class of the item. 
        /// (This member is not available in Windows 95, Windows 98, Windows NT 4.0 with Internet Explorer 5, and earlier operating system versions.)
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string ObjectClass;

        /// <summary>
        /// The DSBI_* flags in the uMask member of the DSBROWSEINFO structure for DsBrowseForContainer that enable each of the fields in this structure.
        /// The other flags are reserved and should be ignored.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public int Mask;

        /// <summary>
        /// State of the item at the top of the path.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public int State;

        /// <summary>
        /// StateMask of the item at the top of the path.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public int StateMask;

        /// <summary>
        /// The display name for the DSOBJECT.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string DisplayName;

        /// <summary>
        /// Icon location for the object.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string IconLocation;

        /// <summary>
        /// Icon resource ID. Icon is pulled from resource specified by IconLocation.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int IconResId;
    }
}
