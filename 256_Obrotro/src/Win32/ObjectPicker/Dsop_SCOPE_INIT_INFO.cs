/*
 * Sequential structs describe one scope the object picker searches and the uplevel filter masks
 * for that scope. Their field order matches the native layout, so reordering the fields breaks
 * marshalling.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.Win32.ObjectPicker
{
    #region Dsop_SCOPE_INIT_INFO

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    [Serializable]
    internal struct Dsop_SCOPE_INIT_INFO
    {
        public uint cbSize;
        public uint flType; // SCOPE_TYPE_TARGET_COMPUTER, DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN, etc
        public uint flScope; // DSOP_SCOPE_FLAG_STARTING_SCOPE, etc
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2235:MarkAllNonSerializableFields")]
        public DsopFilterFlags FilterFlags;
        /// <summary>
        /// LPWStr marshals these strings as wide-character pointers whatever the Auto charset would
        /// pick.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzDcName;  // For SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN only
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzADsPath; // Only for SCOPE_TYPE_XXX_DOMAIN (see below), SCOPE_TYPE_ANY_wzADsPath, and SCOPE_TYPE_TARGET_COMPUTER.
        public uint hr;          // Out parameter for initialization errors
    }

    #endregion

    #region Dsop_UPLEVEL_FILTER_FLAGS

    /// <summary>
    /// flBothModes applies in any domain mode. flMixedModeOnly and flNativeModeOnly add bits only
    /// for mixed-mode or native-mode domains.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct Dsop_UPLEVEL_FILTER_FLAGS
    {
        public uint flBothModes;
        public uint flMixedModeOnly;
        public uint flNativeModeOnly;
    }

    #endregion
}
