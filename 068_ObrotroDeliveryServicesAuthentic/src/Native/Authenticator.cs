namespace Obrotro.DeliveryServices.Authentication.Kerberos.Native
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    using Obrotro.DeliveryServices.Security;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Native;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.Native;

    /// <summary>
    /// Basic Kerberos Authentication for Windows Applications
    /// </summary>
    public static class Authenticator
    {
        /// <summary>
        /// Specifies the types of logon.
        /// </summary>
        private enum SecurityLogonType
        {
            /// <summary>
            /// An interactive logon.
            /// </summary>
            /// <remarks>
            /// The logon process supplies the clear-text user name and password. The LSA finds the account in
            /// the local SAM database and responds with the normal user security token, with all group membership enumerated.
            /// </remarks>
            Interactive = 2,

            /// <summary>
            /// A network logon.
            /// </summary>
            Network = 3,

            /// <summary>
            /// The logon process is calling on behalf of a batch job process.
            /// </summary>
            /// <remarks>
            /// The logon process supplies the clear-text user name and password. The LSA finds the account in
            /// the local SAM database and responds with the normal user security token,
            /// with all group membership enumerated, and the token provides interactive privilege.
            /// </remarks>
            Batch = 4,

            /// <summary>
            /// The logon process is calling to log on a service that is being registered.
            /// </summary>
            Service = 5,

            /// <summary>
            /// The logon process is performing a logon for a proxy.
            /// </summary>
            /// <remarks>
            /// The proxy being logged in on behalf of is not the logon process itself. The token needs to be revalidated using the S4U logon process.
            /// </remarks>
            Proxy = 6,

            /// <summary>
            /// The logon process is performing an unlock operation.
            /// </summary>
            /// <remarks>
            /// The logon SKU is similar to interactive logon. The authentication packages that implement this
            /// type of logon are expected to emit interactive (Type 2) authentication events for compatibility.
            /// </remarks>
            Unlock = 7
        }

        /// <summary>
        /// Identifies the type of Kerberos logon and specifies an MSV1_0_INTERACTIVE_LOGON structure.
        /// </summary>
        public enum KERB_LOGON_SUBMIT_TYPE
        {
            /// <summary> Not used. </summary>
            KerbInteractiveLogon = 2,

            /// <summary> Not used. </summary>
            KerbSmartCardLogon = 6,

            /// <summary> Not used. </summary>
            KerbWorkstationUnlockLogon = 7,

            /// <summary> Not used. </summary>
            KerbSmartCardUnlockLogon = 8,

            /// <summary> Not used. </summary>
            KerbProxyLogon = 9,

            /// <summary> Not used. </summary>
            KerbTicketLogon = 10,

            /// <summary> Not used. </summary>
            KerbTicketUnlockLogon = 11,

            /// <summary> Used, used when submitting a S4U2Self ticket. </summary>
            KerbS4ULogon = 12,

            /// <summary> Not used. </summary>
            KerbCertificateLogon = 13,

            /// <summary> Not used. </summary>
            KerbCertificateS4ULogon = 14,

            /// <summary> Not used. </summary>
            KerbCertificateUnlockLogon = 15
        }

        /// <summary>
        /// Port connection refused.
        /// </summary>
        private const int STATUS_PORT_CONNECTION_REFUSED = unchecked((int)0xC0000041);

        /// <summary>
        /// Success.
        /// </summary>
        private const int STATUS_SUCCESS = 0;

        /// <summary>
        /// Account Restriction. The account sub-status code provides the logon restriction that caused the failure.
        /// </summary>
        private const int STATUS_ACCOUNT_RESTRICTION = unchecked((int)0xC000006E);

        /// <summary>
        /// Invalid Logon Hours
        /// </summary>
        private const int STATUS_INVALID_LOGON_HOURS = unchecked((int)0xC000006F);

        /// <summary>
        /// Invalid Workstation
        /// </summary>
        private const int STATUS_INVALID_WORKSTATION = unchecked((int)0xC0000070);

        /// <summary>
        /// Password Expired
        /// </summary>
        private const int STATUS_PASSWORD_EXPIRED = unchecked((int)0xC0000071);

        /// <summary>
        /// Account Disabled
        /// </summary>
        private const int STATUS_ACCOUNT_DISABLED = unchecked((int)0xC0000072);

        /// <summary>
        /// The user's account has expired.
        /// </summary>
        private const int STATUS_ACCOUNT_EXPIRED = unchecked((int)0xC0000193);

        /// <summary>
        /// Obtains a unique locally identifier. A LUID is unique only on the local system that generated it.
        /// </summary>
        /// <param name="luid">The locally unique identifier.</param>
        /// <returns>Return true if the function succeeds.</returns>
        /// <remarks>
        /// Call GetLastError to retrieve more information if the API fails.
        /// </remarks>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool AllocateLocallyUniqueId(out LUID luid);

        /// <summary>
        /// Registers a program as a logon process with the Local Security Authority (LSA).
        /// </summary>
        /// <param name="logonProcessName">Name of the logon process.</param>
        /// <param name="lsaHandle">Lsa handle.</param>
        /// <param name="securityMode">Security mode.</param>
        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        private static extern int LsaRegisterLogonProcess([In] ref LSA_STRING logonProcessName, out SafeLsaLogonProcessHandle lsaHandle, out IntPtr securityMode);

        /// <summary>
        /// Connects to the Local Security Authority (LSA) server without verifying that the calling process can act as a logon process.
        /// </summary>
        /// <param name="lsaHandle">The LSA handle.</param>
        /// <remarks>
        /// Use LsaConnectUntrusted when the application will not call any private LSA authentication
        /// packages and the connection does not need to be trusted.
        /// </remarks>
        /// <seealso href="http://msdn.microsoft.com/en-us/library/ms721649.aspx"/>
        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        private static extern int LsaConnectUntrusted(out SafeLsaLogonProcessHandle lsaHandle);

        /// <summary>
        /// Obtains the unique identifier of an authentication package. The identifier is required for subsequent authentication operations.
        /// </summary>
        /// <param name="lsaHandle">The LSA handle.</param>
        /// <param name="packageName">Kerberos.</param>
        /// <param name="authenticationPackage">The authentication package.</param>
        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        private static extern int LsaLookupAuthenticationPackage([In] SafeLsaLogonProcessHandle lsaHandle, [In] ref LSA_STRING packageName, out uint authenticationPackage);

        /// <summary>
        /// Authenticates a user logon against the Local Security Authority (LSA).
        /// </summary>
        /// <param name="lsaHandle">The LSA handle.</param>
        /// <param name="originName">The origin of the logon attempt.</param>
        /// <param name="logonType">The type of logon.</param>
        /// <param name="authenticationPackage">The authentication package.</param>
        /// <param name="authenticationInformation">The authentication information.</param>
        /// <param name="authenticationInformationLength">The length of the authentication information.</param>
        /// <param name="localGroups">Additional group identifiers.</param>
        /// <param name="sourceContext">The source of the token.</param>
        /// <param name="profileBuffer">The profile buffer.</param>
        /// <param name="profileBufferLength">The length of the profile buffer.</param>
        /// <param name="logonId">The logon session identifier.</param>
        /// <param name="token">The token handle.</param>
        /// <param name="quotas">The quota limits.</param>
        /// <param name="subStatus">The sub status.</param>
        [DllImport("secur32.dll")]
        private static extern int LsaLogonUser(
            [In] SafeLsaLogonProcessHandle lsaHandle,
            [In] ref LSA_STRING originName,
            [In] SecurityLogonType logonType,
            [In] uint authenticationPackage,
            [In] IntPtr authenticationInformation,
            [In] uint authenticationInformationLength,
            [In] IntPtr localGroups,
            [In] ref TOKEN_SOURCE sourceContext,
            out SafeLsaReturnBufferHandle profileBuffer,
            out uint profileBufferLength,
            out LUID logonId,
            out SafeCloseHandle token,
            out QUOTA_LIMITS quotas,
            out int subStatus);

        /// <summary>
        /// Identifies the source of an access token.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct TOKEN_SOURCE
        {
            /// <summary>
            /// String used to identify the source. This is a single-byte string that is eight characters long,
            /// not a single-byte string terminated by a null character.
            /// </summary>
            public const int TOKEN_SOURCE_LENGTH = 8;

            /// <summary>
            /// The name
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TOKEN_SOURCE_LENGTH)]
            public char[] Name;

            /// <summary>
            /// A locally unique identifier. You can use the LUID given by the LSA function AllocateLocallyUniqueId
            /// </summary>
            public LUID SourceIdentifier;
        }

        /// <summary>
        ///  A 64-bit value that is guaranteed to be unique only on the system on which it was generated.
        /// </summary>
        /// <remarks>http://msdn.microsoft.com/en-us/library/windows/desktop/aa379261(v=vs.85).aspx</remarks>
        private struct LUID
        {
            /// <summary>
            /// The low 32 bits.
            /// </summary>
            public uint LowPart;

            /// <summary>
            /// The high 32 bits.
            /// </summary>
            public uint HighPart;
        }

        /// <summary>
        /// Specifies the quota limits for a process's access tokens.
        /// </summary>
        /// <remarks>http://msdn.microsoft.com/en-us/library/windows/desktop/aa447612(v=vs.85).aspx</remarks>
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
        /// Specifies the name of a particular security package.
        /// </summary>
        public struct LSA_UNICODE_STRING
        {
            public ushort Length;

            public ushort MaximumLength;

            public IntPtr Buffer;
        }

        /// <summary>
        /// Takes a Windows NT native error and maps it to a Windows error
        /// </summary>
        /// <param name="status">The native error to map</param>
        /// <returns>The Windows error mapped from the native error.</returns>
        /// <remarks>
        /// The need for this function arises when using NT-based functions on the WIN32 subsystem.
        /// </remarks>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int LsaNtStatusToWinError([In] int status);

        /// <summary>
        /// Authenticate a user with a User Principal Name
        /// </summary>
        /// <param name="userPrincipalName">The user principal name.</param>
        /// <param name="clientRealm">The client realm.</param>
        /// <returns>The result of the authentication.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the argument userPrincipalName has a null value
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// The user name could not be translated to a user principal name.
        /// </exception>
        public static AuthenticationResult Authenticate(string userPrincipalName, string clientRealm = null)
        {
            // Input validation
            if (string.IsNullOrEmpty(userPrincipalName))
            {
                // Null and empty names are both rejected, and both surface as
                // ArgumentNullException.
                throw new ArgumentNullException(nameof(userPrincipalName));
            }

            // Translate from SAM to UPN
            if (userPrincipalName.Contains("\\"))
            {
                // LookupAccountName not usable / safe under protected region
                // Fall back to .NET method for translation.

                userPrincipalName = TranslateSamToUpn.Translate(userPrincipalName);

                // A name containing a backslash that cannot be translated is rejected rather than
                // passed to LSA as is.
                if (string.IsNullOrEmpty(userPrincipalName))
                {
                    throw new ArgumentOutOfRangeException(nameof(userPrincipalName));
                }
            }

            try
            {
                // A act as part of the operating system.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                // The unmanaged S4U buffer must remain alive until LogonUser returns; disposal
                // frees it only after the logon call has finished.
                using (var s4UAuthenticationInformation = new KerberosS4U(userPrincipalName, clientRealm))
                {
                    // Windows account.
                    return LogonUser(s4UAuthenticationInformation.Handle.DangerousGetHandle(), s4UAuthenticationInformation.BufferSize);
                }
            }
            catch
            {
                // Rethrowing keeps the original stack trace; the catch block has no other effect.
                throw;
            }
        }

        /// <summary>
        /// Authenticates a user using a certificate.
        /// </summary>
        /// <param name="certificate">The user certificate.</param>
        /// <param name="domainHint">The domain hint.</param>
        /// <returns>
        /// The result of the authentication.
        /// </returns>
        public static AuthenticationResult Authenticate(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, string domainHint = null)
        {
            try
            {
                // A act as part of the operating system.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                // The domain hint is placed in the S4U buffer together with the certificate; a
                // null hint is allowed.
                using (var s4UAuthenticationInformation = new KerberosCertificateS4U(certificate, domainHint))
                {
                    return LogonUser(s4UAuthenticationInformation.Handle.DangerousGetHandle(), s4UAuthenticationInformation.BufferSize);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Perform a S4U2Self on behalf of the provided principal.
        /// </summary>
        /// <param name="s4uAuthenticationInformation">The S4U authentication information.</param>
        /// <param name="s4uAuthenticationInformationSize">Size of the s4U authentication information.</param>
        private static AuthenticationResult LogonUser(IntPtr s4uAuthenticationInformation, uint s4uAuthenticationInformationSize)
        {
            // The three handles start as null so that the finally block releases only those that
            // were actually obtained.
            SafeLsaLogonProcessHandle lsaConnection = null;
            SafeLsaReturnBufferHandle profileBuffer = null;
            SafeCloseHandle safeCloseHandle = null;

            try
            {
                // The same name serves as both the logon process name and the origin name of the
                // logon.
                LSA_STRING logonProcessName = new LSA_STRING("ObrotroDeliveryServices");
                lsaConnection = LsaConnect(logonProcessName);
                uint authPackage = LookupKerberosPackage(lsaConnection);
                TOKEN_SOURCE sourceContext = GetTokenSource();

                QUOTA_LIMITS quotaLimits = default(QUOTA_LIMITS);
                LUID logonId = default(LUID);
                int subStatus;
                uint profileBufferSize;
                /*
                 * "The new S4U2self Kerberos PAC data is marked with flags that will trigger an ACTX_TOKEN_FLAGS_KERB_TICKET_LOGON code path in LSA. 
                *  This code path operates similarly to the code path used to process desktop unlock operations with the exception that the logon ID is not obtained."
                * 
                * http://blogs.msdn.com/b/openspecification/archive/2013/03/12/kerberos-protocol-technical-diagrams.aspx
                */
                LSA_STRING originName = logonProcessName;
                // Performs a Network logon through the Kerberos package using the S4U buffer built
                // by the caller; no password is supplied.
                int status = LsaLogonUser(
                                lsaConnection,
                                 ref originName,
                                 SecurityLogonType.Network,
                                 authPackage,
                                 s4uAuthenticationInformation,
                                 s4uAuthenticationInformationSize,
                                 IntPtr.Zero,
                                 ref sourceContext,
                                 out profileBuffer,
                                 out profileBufferSize,
                                 out logonId,
                                 out safeCloseHandle,
                                 out quotaLimits,
                                 out subStatus);
                // Only STATUS_SUCCESS counts as a successful logon; every other status, including
                // informational codes, is mapped to a failure.
                if (status == STATUS_SUCCESS)
                {
                    // The LSA logon call will return a handle to a "Impersonate" groups by default.
                    // Using win32 function DuplicateHandle will result in a "Primary" groups being returned.
                    return safeCloseHandle.GetSuccessAuthenticationResult();
                }

                // Logon Failed
                return GetFailureAuthenticationResult(status, subStatus);
            }
            finally
            {
                // Free Resource(s)
                if (profileBuffer != null)
                {
                    // The profile buffer is released on every path, including on success where it
                    // is never read.
                    profileBuffer.Close();
                }

                if (lsaConnection != null)
                {
                    lsaConnection.Close();
                }

                if (safeCloseHandle != null)
                {
                    // Closed after the WindowsIdentity has been built; the identity is created
                    // from the handle value and must not rely on this handle staying open.
                    safeCloseHandle.Close();
                }
            }
        }

        /// <summary>
        /// Gets the failure authentication result.
        /// </summary>
        /// <param name="authStatus">The authentication status.</param>
        /// <param name="subStatus">The sub status.</param>
        private static AuthenticationResult GetFailureAuthenticationResult(int authStatus, int subStatus)
        {
            // Any status not listed below, such as a bad user name, maps to InvalidCredentials
            // with WindowsErrorCode 0.
            AuthenticationStatus authResult = AuthenticationStatus.InvalidCredentials;
            int winErrorCode = 0;

            switch (authStatus)
            {
                case STATUS_ACCOUNT_RESTRICTION:
                    // For account restrictions, the reported error is the sub-status, not the
                    // outer status.
                    winErrorCode = subStatus;

                    switch (subStatus)
                    {
                        case STATUS_PASSWORD_EXPIRED:
                            // An expired password is reported as AccountTemporarilyDisabled, not
                            // as a separate status.
                            authResult = AuthenticationStatus.AccountTemporarilyDisabled;
                            break;
                        case STATUS_ACCOUNT_DISABLED:
                            authResult = AuthenticationStatus.AccountDisabled;
                            break;
                        case STATUS_INVALID_LOGON_HOURS:
                            authResult = AuthenticationStatus.AccountLogonRestriction;
                            break;
                        case STATUS_INVALID_WORKSTATION:
                            authResult = AuthenticationStatus.WorkstationRestriction;
                            break;
                    }

                    // An unknown sub-status keeps InvalidCredentials but still reports the
                    // sub-status as the error code.
                    break;

                case STATUS_ACCOUNT_EXPIRED:
                    authResult = AuthenticationStatus.AccountExpired;
                    // An expired account has no sub-status, so the outer status is reported as the
                    // error code.
                    winErrorCode = authStatus;
                    break;
            }

            return new AuthenticationResult
            {
                AuthenticationStatus = authResult,
                WindowsErrorCode = winErrorCode
            };
        }

        /// <summary>
        /// Registers a program as a logon process with the Local Security Authority (LSA).
        /// </summary>
        /// <param name="logonProcessName">Name of the logon process.</param>
        /// <returns>Logon handle</returns>
        /// <remarks>
        /// http://msdn.microsoft.com/de-de/library/windows/desktop/aa378297(VS.85).aspx
        /// http://www.pinvoke.net/default.aspx/secur32.LsaRegisterLogonProcess
        /// </remarks>
        private static SafeLsaLogonProcessHandle LsaConnect(LSA_STRING logonProcessName)
        {
            SafeLsaLogonProcessHandle logonHandle = null;
            IntPtr securityMode = IntPtr.Zero;

            // Tries a trusted registration first, which only works for processes with
            // logon-process rights.
            int result = LsaRegisterLogonProcess(ref logonProcessName, out logonHandle, out securityMode);
            // Only this specific status triggers the untrusted fallback; other failures go
            // straight to the error check.
            if (STATUS_PORT_CONNECTION_REFUSED == result)
            {
                // Only applications running under the System account or the account of a logon process have access to the authentication process resources.
                // Thus, the LsaRegisterLogonProcess function will fail if it is called by an application that is running under any other account.
                // Applications can call the LsaConnectUntrusted function to access authentication process resources without being subject to this restriction.
                result = LsaConnectUntrusted(out logonHandle);
            }

            // NTSTATUS values below zero are errors; warnings and success values are both
            // non-negative and continue.
            if (result < 0)
            {
                throw new Win32Exception(LsaNtStatusToWinError(result), "Failed to register LSA logon process");
            }

            return logonHandle;
        }

        /// <summary>
        /// Obtains the unique identifier of an authentication package.
        /// </summary>
        /// <param name="lsaHandle">The LSA handle.</param>
        private static uint LookupKerberosPackage(SafeLsaLogonProcessHandle lsaHandle)
        {
            // The package name is matched by LSA.
            LSA_STRING kerberosPackageName = new LSA_STRING("Kerberos");
            uint authPackage;
            // The package ID is only valid for this LSA connection, so it is looked up again on
            // every logon.
            int result = LsaLookupAuthenticationPackage(lsaHandle, ref kerberosPackageName, out authPackage);
            if (result < 0)
            {
                throw new Win32Exception(LsaNtStatusToWinError(result));
            }

            return authPackage;
        }

        /// <summary>
        /// Gets the token source.
        /// </summary>
        private static TOKEN_SOURCE GetTokenSource()
        {
            // A fresh LUID is allocated per logon, so each token source identifier is unique on
            // this machine.
            var source = default(TOKEN_SOURCE);

            // Create Origin Name
            if (!AllocateLocallyUniqueId(out source.SourceIdentifier))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to allocate locally unquine identifier");
            }

            // The name must be exactly eight characters; unused slots stay '\0' because the array
            // is padded, not terminated.
            source.Name = new char[TOKEN_SOURCE.TOKEN_SOURCE_LENGTH];
            source.Name[0] = 'C';
            source.Name[1] = 'D';
            source.Name[2] = 'S';
            return source;
        }

        /// <summary>
        /// Specifies a counted single-byte character string. The Buffer pointer member points to the first byte of the string.
        /// </summary>
        /// <remarks>
        /// The string is Not a null-terminated string; the length is not inclusive of a trailing null character.
        /// A LSA_STRING structure must not contain embedded null characters.
        /// </remarks>
        /// <seealso href="http://msdn.microsoft.com/en-us/library/windows/desktop/cc234337(v=PROT.13).aspx"/>
        private struct LSA_STRING
        {
            /// <summary>
            /// The length.
            /// </summary>
            public ushort Length;

            /// <summary>
            /// Maximum length.
            /// </summary>
            public ushort MaxLength;

            /// <summary>
            /// The buffer
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string Buffer;

            /// <summary>
            /// Initializes a new instance of the <see cref="LSA_STRING"/> struct.
            /// </summary>
            /// <param name="buffer">The buffer.</param>
            public LSA_STRING([Localizable(false)] string buffer)
            {
                // Length counts characters without a terminator, and MaxLength adds one slot for
                // the terminator that the ANSI marshaller appends. For "Kerberos", this gives
                // Length 8 and MaxLength 9.
                Length = (ushort)buffer.Length;
                // Strings longer than 65534 characters would overflow ushort; the only values
                // passed here are short literals.
                MaxLength = (ushort)(buffer.Length + 1);
                Buffer = buffer;
            }
        }
    }
}
