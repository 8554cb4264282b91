/*
 * The constructor copies the domain hint as UTF-16 and the certificate's DER bytes (RawData) into
 * one AllocHGlobal block behind the structure. It points the structure's fields at those copies,
 * so the block refers to nothing outside itself. Handle and BufferSize give the block's address
 * and byte length, and every pointer in it becomes invalid once Dispose frees the block.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Security.Native
{
    /// <summary>
    /// The logon information for a Kerberos certificate service-for-user logon
    /// (KERB_CERTIFICATE_S4U_LOGON) in one block of unmanaged memory: the structure, then the
    /// domain name, then the encoded certificate.
    /// </summary>
    public sealed class KerberosCertificateS4U : IDisposable
    {
        /// <summary>
        /// Message type written into the structure's first field to mark it as a certificate
        /// service-for-user logon.
        /// </summary>
        private const int KerbCertificateS4ULogon = 14;

        [StructLayout(LayoutKind.Sequential)]
        private struct UNICODE_STRING
        {
            public ushort Length;
            public ushort MaximumLength;
            public IntPtr Buffer;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct KERB_CERTIFICATE_S4U_LOGON
        {
            public int MessageType;
            public uint Flags;
            public UNICODE_STRING UserPrincipalName;
            public UNICODE_STRING DomainName;
            public uint CertificateLength;
            public IntPtr Certificate;
        }

        private readonly HGlobalHandle buffer;

        public KerberosCertificateS4U(X509Certificate2 certificate, string domainHint)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            byte[] encoded = certificate.RawData;
            byte[] domain = System.Text.Encoding.Unicode.GetBytes(domainHint ?? string.Empty);
            int headerSize = Marshal.SizeOf(typeof(KERB_CERTIFICATE_S4U_LOGON));

            // Size in bytes: the header, plus two bytes per domain character, plus the
            // certificate. A 7-character hint and an 800-byte certificate add 814 bytes to the
            // header.
            this.BufferSize = (uint)(headerSize + domain.Length + encoded.Length);
            this.buffer = new HGlobalHandle(Marshal.AllocHGlobal((int)this.BufferSize));

            IntPtr start = this.buffer.DangerousGetHandle();
            IntPtr domainStart = IntPtr.Add(start, headerSize);
            IntPtr certificateStart = IntPtr.Add(domainStart, domain.Length);
            Marshal.Copy(domain, 0, domainStart, domain.Length);
            Marshal.Copy(encoded, 0, certificateStart, encoded.Length);

            // UserPrincipalName and Flags stay zero. An empty hint gives a domain string of length
            // 0 with a null Buffer, because domainStart would otherwise point at the certificate.
            var logon = new KERB_CERTIFICATE_S4U_LOGON
            {
                MessageType = KerbCertificateS4ULogon,
                DomainName = new UNICODE_STRING
                {
                    Length = (ushort)domain.Length,
                    MaximumLength = (ushort)domain.Length,
                    Buffer = domain.Length > 0 ? domainStart : IntPtr.Zero
                },
                CertificateLength = (uint)encoded.Length,
                Certificate = certificateStart
            };
            // The block is fresh from AllocHGlobal, so there is no old structure to free.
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
