/*
 * Lays out one browse-dialog item with Unicode strings; Size and the three mask fields are
 * declared int but marshal as 32-bit unsigned values.
 */
using System.Runtime.InteropServices;

namespace Obrotro.Win32.ObjectPicker
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DsbItem
    {
        [MarshalAs(UnmanagedType.U4)]
        public int Size;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string AdsPath;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string ObjectClass;
        [MarshalAs(UnmanagedType.U4)]
        public int Mask;
        [MarshalAs(UnmanagedType.U4)]
        public int State;
        [MarshalAs(UnmanagedType.U4)]
        public int StateMask;
        /// <summary>
        /// An inline buffer of 64 characters, so a marshaled name keeps at most 63 characters plus
        /// its terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string DisplayName;
        /// <summary>
        /// An inline buffer of 260 characters, the size of the classic Windows path limit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string IconLocation;
        [MarshalAs(UnmanagedType.I4)]
        public int IconResId;
    }
}
