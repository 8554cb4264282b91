/*
 * Builds a self-contained KERB_S4U_LOGON block. The user principal name and the realm are encoded
 * as UTF-16 bytes and copied directly after the structure, and the structure's two
 * LSA_UNICODE_STRING entries point into that same buffer. Handle and BufferSize expose the block.
 * Dispose frees it, which also invalidates the pointers stored inside the structure, so the object
 * must stay undisposed while the block is in use.
 */
namespace Obrotro.DeliveryServices.Authentication.Kerberos.Native
{
    using System;
    using System.Runtime.InteropServices;

    using Obrotro.DeliveryServices.Security.Native;

    /// <summary>
    /// The logon information for a Kerberos service-for-user logon by user principal name
    /// (KERB_S4U_LOGON) in one block of unmanaged memory: the structure, then the user principal
    /// name, then the client realm.
    /// </summary>
    public sealed class KerberosS4U : IDisposable
    {
        /// <summary>
        /// Sequential layout keeps the managed field order identical to the native structure that
        /// Marshal.StructureToPtr writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct KERB_S4U_LOGON
        {
            public Authenticator.KERB_LOGON_SUBMIT_TYPE MessageType;
            public uint Flags;
            public Authenticator.LSA_UNICODE_STRING ClientUpn;
            public Authenticator.LSA_UNICODE_STRING ClientRealm;
        }

        private readonly HGlobalHandle buffer;

        public KerberosS4U(string userPrincipalName, string clientRealm)
        {
            if (string.IsNullOrEmpty(userPrincipalName))
            {
                throw new ArgumentNullException("userPrincipalName");
            }

            byte[] upn = System.Text.Encoding.Unicode.GetBytes(userPrincipalName);
            // A null realm is encoded as zero bytes, which later leaves ClientRealm with length 0
            // and a null buffer pointer.
            byte[] realm = System.Text.Encoding.Unicode.GetBytes(clientRealm ?? string.Empty);
            int headerSize = Marshal.SizeOf(typeof(KERB_S4U_LOGON));

            // For example, a 5-character UPN and an 8-character realm need headerSize + 10 + 16
            // bytes, because Unicode encoding uses two bytes for each such character.
            this.BufferSize = (uint)(headerSize + upn.Length + realm.Length);
            this.buffer = new HGlobalHandle(Marshal.AllocHGlobal((int)this.BufferSize));

            IntPtr start = this.buffer.DangerousGetHandle();
            IntPtr upnStart = IntPtr.Add(start, headerSize);
            IntPtr realmStart = IntPtr.Add(upnStart, upn.Length);
            Marshal.Copy(upn, 0, upnStart, upn.Length);
            Marshal.Copy(realm, 0, realmStart, realm.Length);

            var logon = new KERB_S4U_LOGON
            {
                MessageType = Authenticator.KERB_LOGON_SUBMIT_TYPE.KerbS4ULogon,
                ClientUpn = new Authenticator.LSA_UNICODE_STRING { Length = (ushort)upn.Length, MaximumLength = (ushort)upn.Length, Buffer = upnStart },
                ClientRealm = new Authenticator.LSA_UNICODE_STRING { Length = (ushort)realm.Length, MaximumLength = (ushort)realm.Length, Buffer = realm.Length > 0 ? realmStart : IntPtr.Zero }
            };
            // fDeleteOld is false because the block was just allocated and holds no earlier
            // structure to release.
            Marshal.StructureToPtr(logon, start, false);
        }

        public SafeHandle Handle
        {
            get { return this.buffer; }
        }

        public uint BufferSize { get; private set; }

        public void Dispose()
        {
            this.buffer.Dispose();
        }
    }
}
