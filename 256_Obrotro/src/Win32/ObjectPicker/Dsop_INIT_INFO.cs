/*
 * Sequential layout matches the native setup structure passed by reference to
 * IDsObjectPicker.Initialize, so the fields must stay in this order and keep their sizes.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.Win32.ObjectPicker
{
    #region Dsop_INIT_INFO

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct Dsop_INIT_INFO
    {
        /// <summary>
        /// Holds the structure's own byte size, which the native side reads first.
        /// </summary>
        public uint cbSize;
        public IntPtr pwzTargetComputer;
        public uint cDsScopeInfos;
        public IntPtr aDsScopeInfos;
        public uint flOptions;
        public uint cAttributesToFetch;
        public IntPtr apwzAttributeNames; // LPWSTR* apwzAttributeNames;
    }

    #endregion
}
