/*
 * Mirrors one selected directory object in the picker's selection list. The four strings marshal
 * as wide-character pointers and are followed by a raw pointer to fetched attribute values and the
 * scope type bits.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.Win32.ObjectPicker
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSSelection
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzADsPath;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzClass;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzUPN;
        public IntPtr pvarFetchedAttributes;
        public uint flScopeType;
    }
}
