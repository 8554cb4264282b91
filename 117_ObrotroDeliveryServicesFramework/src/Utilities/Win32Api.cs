/*
 * Declares a P/Invoke binding to the kernel32 CreateFile function, which returns a SafeFileHandle
 * that owns the native handle.
 */
using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.IO;

namespace Obrotro.DeliveryServices.Framework.Utilities
{
    public class Win32Api
    {
        /// <summary>
        /// SetLastError keeps the Win32 error for Marshal.GetLastWin32Error, and the enums are
        /// marshalled as 32-bit unsigned values.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern SafeFileHandle CreateFile(string filename, [MarshalAs(UnmanagedType.U4)] FileAccess fileaccess, [MarshalAs(UnmanagedType.U4)] FileShare fileshare, int securityattributes, [MarshalAs(UnmanagedType.U4)] FileMode creationdisposition, int flags, IntPtr template);
    }
}
