/*
 * Turns an X509Certificate2 into a WindowsIdentity by performing a Kerberos network logon through
 * the LSA. GetWindowsIdentity wraps the certificate in KerberosCertificateS4U, whose buffer
 * LogonUser passes to LsaLogonUser. Before that call, LogonUser connects to the LSA, looks up the
 * Kerberos package id and builds a token source. Negative NTSTATUS results are converted into
 * Win32Exception. The logon token is wrapped in a WindowsIdentity and closed in a finally block.
 * The LSA handle and the profile buffer are closed in LogonUser's own finally block, whether the
 * logon succeeds or fails.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.ComponentModel;

using Obrotro.DeliveryServices.Security.Native;
using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Certificates
{
    /// <summary>
    /// Provides extension methods that obtain a Windows identity for a certificate.
    /// </summary>
    public static class CertificateExtensionsS4U
    {
        #region native methods

        /// <summary>
        /// NTSTATUS failures are negative when read as signed ints. LsaConnect compares against the
        /// first constant to decide whether to fall back to an untrusted connection. LogonUser
        /// compares against the second to decide whether SubStatus carries the real reason.
        /// </summary>
        private const int STATUS_PORT_CONNECTION_REFUSED = -1073741759;
        private const int STATUS_ACCOUNT_RESTRICTION = -1073741714;

        /// <summary>
        /// Values mirror the native logon type numbering, and only Network is passed in this file.
        /// </summary>
        private enum SecurityLogonType : int
        {
            Interactive = 2,
            Network = 3,
            Batch = 4,
            Service = 5,
            Proxy = 6,
            Unlock = 7
        }

        /// <summary>
        /// Length counts characters without a terminator, and MaxLength adds one for it. Buffer is
        /// marshalled as a single-byte LPStr, so each ASCII character takes one byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct LSA_STRING
        {
            public UInt16 Length;
            public UInt16 MaxLength;

            [MarshalAs(UnmanagedType.LPStr)]
            public string Buffer;

            /// <summary>
            /// Example: "Kerberos" gives Length 8 and MaxLength 9.
            /// </summary>
            public LSA_STRING(string buffer)
            {
                this.Length = (ushort)buffer.Length;
                this.MaxLength = (ushort)(buffer.Length + 1);
                this.Buffer = buffer;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct TOKEN_SOURCE
        {
            public const int TOKEN_SOURCE_LENGTH = 8;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TOKEN_SOURCE_LENGTH)]
            public char[] Name;

            public LUID SourceIdentifier;
        }

        /// <summary>
        /// IntPtr fields make each limit pointer-sized, so the layout follows the process bitness.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct QUOTA_LIMITS
        {
            public IntPtr PagedPoolLimit;
            public IntPtr NonPagedPoolLimit;
            public IntPtr MinimumWorkingSetSize;
            public IntPtr MaximumWorkingSetSize;
            public IntPtr PagefileLimit;
            public IntPtr TimeLimit;
        }

        /// <summary>
        /// C# structs default to sequential layout, so the two halves keep native order without an
        /// attribute.
        /// </summary>
        private struct LUID
        {
            public uint LowPart;

            public uint HighPart;
        }

        #region Lsa Methods

        /// <summary>
        /// SetLastError lets GetTokenSource read the failure code with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool AllocateLocallyUniqueId( out LUID Luid );

        /// <summary>
        /// The security mode returned through the last parameter is not used by LsaConnect.
        /// </summary>
        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        private static extern int LsaRegisterLogonProcess(
            [In]    ref LSA_STRING logonProcessName,
            out     SafeLsaLogonProcessHandle lsaHandle,
            out     IntPtr securityMode);

        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        private static extern int LsaConnectUntrusted(
            out     SafeLsaLogonProcessHandle lsaHandle);

        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        private static extern int LsaLookupAuthenticationPackage(
            [In]    SafeLsaLogonProcessHandle lsaHandle,
            [In]    ref LSA_STRING packageName,
            out     uint authenticationPackage);

        [DllImport("secur32.dll")]
        private static extern int LsaLogonUser(
           [In]     SafeLsaLogonProcessHandle LsaHandle,
           [In]     ref LSA_STRING OriginName,
           [In]     SecurityLogonType LogonType,
           [In]     uint AuthenticationPackage,
           [In]     IntPtr AuthenticationInformation,
           [In]     uint AuthenticationInformationLength,
           [In]     IntPtr LocalGroups,
           [In]     ref TOKEN_SOURCE SourceContext,
           out      SafeLsaReturnBufferHandle ProfileBuffer,
           out      uint ProfileBufferLength,
           out      LUID LogonId,
           out      SafeCloseHandle Token,
           out      QUOTA_LIMITS Quotas,
           out      int SubStatus);

        /// <summary>
        /// Converts an NTSTATUS into the Win32 error code that Win32Exception expects.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int LsaNtStatusToWinError( [In] int status );

        #endregion

        #endregion

        /// <summary>
        /// Logs on the user the certificate is mapped to and returns the user's Windows identity.
        /// </summary>
        /// <param name="certificate">The certificate of the user.</param>
        /// <param name="domainHint">An optional domain hint for the logon.</param>
        /// <returns>The Windows identity of the user.</returns>
        public static WindowsIdentity GetWindowsIdentity( this X509Certificate2 certificate, 
            string domainHint = null )
        {
            // Starts as null so the finally block can tell whether a token was ever obtained.
            SafeCloseHandle identityToken = null;

            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // Disposing the wrapper after the identity is built is safe only because its
                // buffer is needed just during the LsaLogonUser call.
                using ( KerberosCertificateS4U kerbCertificateS4U = new KerberosCertificateS4U( certificate, domainHint ) )
                {
                    //we call LsaLogonUser to get the identity token and then call the constructor taking a handle to create and return 
                    //a windows account token

                    identityToken = LogonUser( kerbCertificateS4U );

                    // The finally block still runs after this return, so the raw token handle is
                    // closed after the identity is constructed, or if construction throws.
                    return new WindowsIdentity( identityToken.DangerousGetHandle() );
                }
            }
            finally
            {
                if ( identityToken != null )
                {
                    identityToken.Close();
                }
            }
        }

        /// <summary>
        /// Performs the LSA logon and hands the resulting token to the caller, which then owns and
        /// must close it. Any failure status is raised as Win32Exception.
        /// </summary>
        private static SafeCloseHandle LogonUser( KerberosCertificateS4U kerbCertificateS4U )
        {
            SafeLsaLogonProcessHandle lsaHandle = null;
            SafeLsaReturnBufferHandle profileBuffer = null;
            try
            {
                // The same name is used to register with the LSA and as the origin name for the
                // logon.
                LSA_STRING logonProcessName = new LSA_STRING("ObrotroDeliveryServices");

                lsaHandle = LsaConnect( logonProcessName );

                uint authenticationPackage = LookupKerberosPackage( lsaHandle );

                TOKEN_SOURCE sourceContext = GetTokenSource();

                QUOTA_LIMITS quotas = new QUOTA_LIMITS();
                LUID logonID = new LUID();
                int subStatus;
                uint profileBufferLength;
                SafeCloseHandle token;
   
                // The authentication data is the unmanaged buffer and size owned by the
                // KerberosCertificateS4U wrapper. A null local groups pointer adds no extra groups
                // to the token.
                int ntStatus = LsaLogonUser(
                    lsaHandle,
                    ref logonProcessName,
                    SecurityLogonType.Network,
                    authenticationPackage,
                    kerbCertificateS4U.Handle.DangerousGetHandle(),
                    kerbCertificateS4U.BufferSize,
                    IntPtr.Zero,
                    ref sourceContext,
                    out profileBuffer,
                    out profileBufferLength,
                    out logonID,
                    out token,
                    out quotas,
                    out subStatus);

                // For an account restriction with a negative SubStatus, the SubStatus is the more
                // specific error, so it replaces ntStatus before mapping.
                if ( STATUS_ACCOUNT_RESTRICTION == ntStatus && subStatus < 0 )
                {
                    ntStatus = subStatus;
                }

                if ( ntStatus < 0 )
                {
                    throw new Win32Exception( LsaNtStatusToWinError( ntStatus ), Resources.LsaLogonUserFailed );
                }

                // A non-negative ntStatus is not enough, because a negative SubStatus still counts
                // as a failed logon.
                if ( subStatus < 0 )
                {
                    throw new Win32Exception( LsaNtStatusToWinError( subStatus ), Resources.LsaLogonUserFailed );
                }

                return token;
            }
            finally
            {
                // The null checks cover an exception thrown before LsaLogonUser assigned its out
                // parameters.
                if ( profileBuffer != null )
                {
                    profileBuffer.Close();
                }

                if ( lsaHandle != null )
                {
                    lsaHandle.Close();
                }
            }
        }

        #region Native Wrappers

        /// <summary>
        /// Registers a logon process with the LSA, falling back to an untrusted connection.
        /// </summary>
        /// <param name="logonProcessName">The name of the logon process.</param>
        /// <returns>The LSA handle.</returns>
        private static SafeLsaLogonProcessHandle LsaConnect( LSA_STRING logonProcessName )
        {
            SafeLsaLogonProcessHandle lsaHandle = null;
            IntPtr lsaOperationalMode = IntPtr.Zero;

            // If registration is refused, an untrusted connection is tried instead. Any other
            // failure, or a failed fallback, throws with the registration message.
            int ntStatus = LsaRegisterLogonProcess( ref logonProcessName, out lsaHandle, out lsaOperationalMode );
                       
            if ( STATUS_PORT_CONNECTION_REFUSED == ntStatus )
            {
                ntStatus = LsaConnectUntrusted( out lsaHandle );
            }

            if ( ntStatus < 0 )
            {
                throw new Win32Exception( LsaNtStatusToWinError( ntStatus ), 
                    Resources.RegisterLSAProcFailed );
            }

            return lsaHandle;
        }

        /// <summary>
        /// Looks up the identifier of the Kerberos authentication package.
        /// </summary>
        /// <param name="lsaHandle">The LSA handle.</param>
        /// <returns>The package identifier.</returns>
        private static uint LookupKerberosPackage( SafeLsaLogonProcessHandle lsaHandle )
        {
            // Gives Length 8 and MaxLength 9, following the LSA_STRING constructor.
            LSA_STRING kerbPackageString = new LSA_STRING( "Kerberos" );
            uint kerbPackageID;

            int ntStatus = LsaLookupAuthenticationPackage( lsaHandle, ref kerbPackageString, out kerbPackageID );
            if ( ntStatus < 0 )
            {
                throw new Win32Exception( LsaNtStatusToWinError( ntStatus ) );
            }

            return kerbPackageID;
        }

        /// <summary>
        /// Creates the token source used for the logon.
        /// </summary>
        /// <returns>The token source.</returns>
        private static TOKEN_SOURCE GetTokenSource()
        {
            TOKEN_SOURCE tokenSource = new TOKEN_SOURCE();

            // The locally unique id is written straight into the struct field, so no copy step is
            // needed.
            if ( !AllocateLocallyUniqueId( out tokenSource.SourceIdentifier ) )
            {
                throw new Win32Exception( Marshal.GetLastWin32Error(), Resources.UniqueIdentifierFailed );
            }

            // Only the first three characters are set; the rest stay '\0' so the array keeps the
            // required length.
            tokenSource.Name = new char[TOKEN_SOURCE.TOKEN_SOURCE_LENGTH];
            tokenSource.Name[0] = 'C';
            tokenSource.Name[1] = 'D';
            tokenSource.Name[2] = 'S';

            return tokenSource;
        }

        #endregion
    }
}
