using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Security.Native
{
    /// <summary>
    /// The success result of a logon, read from its logon token with the Windows token calls: the
    /// account (DOMAIN\user) and SID of the token's user and the SIDs of its enabled groups, as
    /// WindowsIdentity gives them on Windows. Mono's WindowsIdentity cannot read a Windows logon
    /// token: it takes the token for a Unix user id and has no User or Groups.
    /// </summary>
    public static class LogonTokenExtensions
    {
        private const int TokenUser = 1;

        private const int TokenGroups = 2;

        /// <summary>
        /// Attribute bit marking a group as enabled in the token.
        /// </summary>
        private const int SeGroupEnabled = 0x4;

        /// <summary>
        /// Both high bits set mark the logon-session SID, and the check below requires both of
        /// them, not just one.
        /// </summary>
        private const int SeGroupLogonId = unchecked((int)0xC0000000);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool GetTokenInformation(SafeHandle token, int tokenInformationClass, IntPtr tokenInformation, int tokenInformationLength, out int returnLength);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LookupAccountSid(string systemName, IntPtr sid, StringBuilder name, ref int nameSize, StringBuilder referencedDomainName, ref int referencedDomainNameSize, out int use);

        public static AuthenticationResult GetSuccessAuthenticationResult(this SafeCloseHandle token)
        {
            var userInfo = new UserInfo { Groups = new List<string>() };

            ReadTokenInformation(token, TokenUser, information =>
                {
                    // TOKEN_USER begins with the user's SID_AND_ATTRIBUTES, whose first field is
                    // the SID pointer.
                    IntPtr sid = Marshal.ReadIntPtr(information);
                    userInfo.UserIdentity = LookupAccountName(sid);
                    userInfo.UserSecurityIdentifier = new SecurityIdentifier(sid).Value;
                });

            ReadTokenInformation(token, TokenGroups, information =>
                {
                    int count = Marshal.ReadInt32(information);
                    int size = Marshal.SizeOf(typeof(SidAndAttributes));
                    // The group array follows the 32-bit count at pointer alignment, so it starts
                    // IntPtr.Size bytes in: 8 on 64-bit, 4 on 32-bit.
                    IntPtr groups = IntPtr.Add(information, IntPtr.Size);
                    for (int i = 0; i < count; i++)
                    {
                        var group = (SidAndAttributes)Marshal.PtrToStructure(IntPtr.Add(groups, i * size), typeof(SidAndAttributes));
                        // Attributes of 0x4 add the group; 0xC0000004 (the logon SID) and 0
                        // (disabled) skip it.
                        if ((group.Attributes & SeGroupEnabled) != 0 && (group.Attributes & SeGroupLogonId) != SeGroupLogonId)
                        {
                            userInfo.Groups.Add(new SecurityIdentifier(group.Sid).Value);
                        }
                    }
                });

            return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success, UserInfo = userInfo };
        }

        private static void ReadTokenInformation(SafeHandle token, int informationClass, Action<IntPtr> read)
        {
            int length;
            // This first call only reports the needed length; its failure on the empty buffer is
            // expected and not checked.
            GetTokenInformation(token, informationClass, IntPtr.Zero, 0, out length);
            IntPtr information = Marshal.AllocHGlobal(length);
            try
            {
                if (!GetTokenInformation(token, informationClass, information, length, out length))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // The SIDs the callback reads point into this buffer, so they must be turned into
                // strings before it is freed below.
                read(information);
            }
            finally
            {
                Marshal.FreeHGlobal(information);
            }
        }

        private static string LookupAccountName(IntPtr sid)
        {
            int nameSize = 0;
            int domainSize = 0;
            int use;
            // Probe call with no buffers, which fills in the sizes in characters that the builders
            // below need.
            LookupAccountSid(null, sid, null, ref nameSize, null, ref domainSize, out use);
            var name = new StringBuilder(nameSize);
            var domain = new StringBuilder(domainSize);
            if (!LookupAccountSid(null, sid, name, ref nameSize, domain, ref domainSize, out use))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return domain + "\\" + name;
        }

        /// <summary>
        /// Managed mirror of SID_AND_ATTRIBUTES. Marshal.SizeOf includes the padding after
        /// Attributes on 64-bit, which the group stride needs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SidAndAttributes
        {
            public IntPtr Sid;

            public int Attributes;
        }
    }
}
