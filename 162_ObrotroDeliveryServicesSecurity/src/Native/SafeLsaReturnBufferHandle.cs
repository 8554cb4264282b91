using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Obrotro.DeliveryServices.Security.Native
{
    /// <summary>
    /// A buffer the local security authority allocated for the caller, freed with
    /// LsaFreeReturnBuffer.
    /// </summary>
    public sealed class SafeLsaReturnBufferHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeLsaReturnBufferHandle() : base(true)
        {
        }

        [DllImport("secur32.dll")]
        private static extern int LsaFreeReturnBuffer(IntPtr buffer);

        protected override bool ReleaseHandle()
        {
            return LsaFreeReturnBuffer(this.handle) >= 0;
        }
    }
}
