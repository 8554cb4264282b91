/*
 * Declares the sequential, platform-charset layout of the block passed by reference to the
 * picker's Initialize call. cbSize must hold the structure's marshaled size, and each count field
 * gives the length of the pointer array after it.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.Win32.ObjectPicker
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct Dsop_INIT_INFO
    {
        public uint cbSize;
        public string pwzTargetComputer;
        public uint cDsScopeInfos;
        public IntPtr aDsScopeInfos;
        public uint flOptions;
        public uint cAttributesToGet;
        public IntPtr apwzAttributeNames;
    }
}
