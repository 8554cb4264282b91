using System;
using System.Runtime.InteropServices;

namespace Obrotro.DeliveryServices.Security.Native
{
    /// <summary>
    /// A block of unmanaged memory from Marshal.AllocHGlobal, freed when the handle is released:
    /// the logon information buffers of the service-for-user logons.
    /// </summary>
    public sealed class HGlobalHandle : SafeHandle
    {
        public HGlobalHandle(IntPtr memory) : base(IntPtr.Zero, true)
        {
            this.SetHandle(memory);
        }

        public override bool IsInvalid
        {
            get { return this.handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            Marshal.FreeHGlobal(this.handle);
            return true;
        }
    }
}
