/*
 * Describes one scope the picker searches. The init block points to an array of these, and the
 * picker fills hr to report the result for that scope.
 */
namespace Obrotro.Win32.ObjectPicker;

using System;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal struct Dsop_SCOPE_INIT_INFO {
    public uint cbSize;

    public uint flType;
    public uint flScope;

    public DsopFilterFlags FilterFlags;

    [MarshalAs(UnmanagedType.LPWStr)]
    public string pwzDcName;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string pwzADsPath;

    public uint hr;
}
