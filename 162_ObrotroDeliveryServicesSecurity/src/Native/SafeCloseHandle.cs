using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Obrotro.DeliveryServices.Security.Native
{
    /// <summary>
    /// A kernel handle (such as a logon token) closed with CloseHandle.
    /// </summary>
    public sealed class SafeCloseHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeCloseHandle() : base(true)
        {
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        protected override bool ReleaseHandle()
        {
            return CloseHandle(this.handle);
        }
    }
}
