/*
 * Wraps a connection handle to the local security authority so the handle is deregistered when the
 * wrapper is released.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Obrotro.DeliveryServices.Security.Native
{
    /// <summary>
    /// A connection to the local security authority, closed with LsaDeregisterLogonProcess.
    /// </summary>
    public sealed class SafeLsaLogonProcessHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeLsaLogonProcessHandle() : base(true)
        {
        }

        [DllImport("secur32.dll")]
        private static extern int LsaDeregisterLogonProcess(IntPtr lsaHandle);

        protected override bool ReleaseHandle()
        {
            // The call returns an NTSTATUS value, and any non-negative status counts as success. A
            // negative status makes ReleaseHandle report failure.
            return LsaDeregisterLogonProcess(this.handle) >= 0;
        }
    }
}
