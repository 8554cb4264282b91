/*
 * Declares the shlwapi StrCmpLogicalW import, which compares strings with digit runs ordered
 * numerically, e.g. "a2" before "a10".
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Obrotro.DeliveryServices.Admin.Utils.Comparers
{
    [SuppressUnmanagedCodeSecurity]
    internal static class SafeNativeMethods
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]

        public static extern int StrCmpLogicalW(String psz1, String psz2);
    }
}
