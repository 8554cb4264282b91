/*
 * Converts between Windows account names and a slash-delimited SID string of the form
 * "0x05/NT/<first segment of the upper-cased name>/<SID>", and derives authority and account-type
 * tags for picker identities. ConvertName2SidString builds that string, while
 * ConvertSidString2Name and MatchUserName read back only the fourth slash-separated field and
 * resolve it to an account name, so all three must keep that segment layout. Name and SID lookups
 * go through Translate, which throws when an account cannot be mapped; only IsValidUser catches
 * this. GetAccountAuthority passes a binary copy of the SID to advapi32 GetSidIdentifierAuthority.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Security;
using System.Runtime.InteropServices;
using Obrotro.Win32.ObjectPicker;

namespace Obrotro.ShadowPolicyUI
{
    public class ConvUtils
    {
        /// <summary>
        /// Takes the raw SID bytes and returns a pointer to the six-byte identifier authority
        /// within that SID.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "GetSidIdentifierAuthority")]
        public static extern IntPtr GetSidIdentifierAuthority([MarshalAs(UnmanagedType.LPArray)]byte[] pSid);
 
        /// <summary>
        /// Mirrors the native six-byte authority; SizeConst=6 makes the marshaller copy exactly six
        /// bytes into id.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SID_IDENTIFIER_AUTHORITY
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
            public byte[] id;

            public SID_IDENTIFIER_AUTHORITY(int size)
            {
                id = new byte[6];
            }
        }
        [Flags]
        private enum AccountType
        {
            ACCT_TYPE_USER = 0x00000001,
            ACCT_TYPE_GROUP = 0x00000002,
            ACCT_TYPE_LOCAL = 0x00000004,
            ACCT_TYPE_GLOBAL = 0x00000008,
            ACCT_TYPE_UNIVERSAL = 0x00000010,
            ACCT_TYPE_DOMAIN_LOCAL = 0x00000020,
            ACCT_TYPE_COUNTRY = 0x00000040,
            ACCT_TYPE_ORGANIZATION = 0x00000080,
            ACCT_TYPE_OU = 0x00000100,
            ACCT_TYPE_FOLDER = 0x00000200,
            ACCT_TYPE_ALIAS = 0x00000400,
            ACCT_TYPE_LOCALITY = 0x00000800,
            ACCT_TYPE_AD_OU = 0x00001000,
            ACCT_TYPE_UNIDENTIFIED = 0x00000000,
            ACCT_TYPE_INVALID_ACCOUNT = 0x00002000,
        }

        [Flags]
        private enum AdsGroupType: uint
        {
            ADS_GROUP_TYPE_GLOBAL_GROUP = 0x00000002,
            ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP = 0x00000004,
            ADS_GROUP_TYPE_LOCAL_GROUP = 0x00000004,
            ADS_GROUP_TYPE_UNIVERSAL_GROUP = 0x00000008,
            ADS_GROUP_TYPE_SECURITY_ENABLED = 0x80000000
        }

        //convert user or group name to Sid string
        public static string ConvertName2SidString(string userName)
        {
            // Null in gives null out; other input may still throw from the lookup below.
            if (userName == null) return null;

            NTAccount nt = new NTAccount(userName);
            if (nt == null) 
            {
                return null;
            }
            // Throws IdentityNotMappedException for an unknown account, and the exception reaches
            // the caller.
            SecurityIdentifier sid = (SecurityIdentifier)nt.Translate(typeof(SecurityIdentifier));
            // Only the part before any '/' is kept, so the SID always lands in field index 3; e.g.
            // "corp\alice" gives "0x05/NT/CORP\ALICE/S-1-5-21-…".
            string sidstr = "0x05/NT/"+userName.ToUpper().Split('/')[0] + "/" + sid.ToString();
            Trace.WriteLine("ConvertName2SidString: " + userName + ": " + sidstr);
            return sidstr;

        }
        //convert sid of a user or a group to a name string
        public static string ConvertSidString2Name(string sidString)
        {
            if (sidString == null)      return null;

            // Expects at least four '/'-separated fields with a SID string at index 3; fewer
            // fields throw IndexOutOfRangeException.
            SecurityIdentifier sid = new SecurityIdentifier(sidString.Split('/')[3]);
            if (sid == null)
            {
                return null;
            }
            NTAccount nt = (NTAccount)sid.Translate(typeof(NTAccount));
            Trace.WriteLine("ConvertSidString2Name: " + nt.ToString() + ": " + sidString);
            return nt.ToString();
        }
        /// <summary>
        /// Returns true only when the name resolves to a SID; any exception, including from a null
        /// or empty name, gives false.
        /// </summary>
        public static bool IsValidUser(string userName)
        {
            try
            {
                NTAccount nt = new NTAccount(userName);
                if (nt == null)
                {
                    return false;
                }
                // The result is discarded; the call runs only to see whether translation throws.
                IdentityReference sid = nt.Translate(typeof(SecurityIdentifier));
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;   
        }
       
        /// <summary>
        /// Returns "NT" when the last authority byte is 5, as in S-1-5-21-… (bytes 0,0,0,0,0,5);
        /// any other value, e.g. S-1-1-0, gives "NDS". ident.Id must parse as a SID.
        /// </summary>
        public static string GetAccountAuthority(Identity ident)
        {
            SecurityIdentifier sid = new SecurityIdentifier(ident.Id);
            byte[] binaryForm = new byte[sid.BinaryLength];
            sid.GetBinaryForm(binaryForm, 0);
            IntPtr ptr = GetSidIdentifierAuthority(binaryForm);
            SID_IDENTIFIER_AUTHORITY sidIdentifierAuthority = new SID_IDENTIFIER_AUTHORITY(6);
            sidIdentifierAuthority = (SID_IDENTIFIER_AUTHORITY)Marshal.PtrToStructure(ptr, 
                                  typeof(SID_IDENTIFIER_AUTHORITY));
            if (sidIdentifierAuthority.id[5] == 5)
                return "NT";
            else
                return "NDS";
        }
        /// <summary>
        /// Returns the decimal string of the combined flags: non-local user "1", local user "5",
        /// non-local group "2", local group "6".
        /// </summary>
        public static string GetAccountTypeFlag(Identity ident)
        {
            int accountType = 0;
            if (!ident.IsGroup)
            {
                if (ident.IsLocal)
                {
                    accountType = (int)AccountType.ACCT_TYPE_USER | (int)AccountType.ACCT_TYPE_LOCAL; 
                }
                else
                {
                    accountType = (int)AccountType.ACCT_TYPE_USER;
                }
                //this function is only for users and groups
            }
            else if (ident.IsLocal)
            {
                accountType = (int)AccountType.ACCT_TYPE_GROUP | (int)AccountType.ACCT_TYPE_LOCAL ;
                //local
            }
            else
            {
                accountType = (int)AccountType.ACCT_TYPE_GROUP;
            }
            return accountType.ToString();
        }
        /// <summary>
        /// Compares userName case-insensitively with the account resolved from field 3 of userDN.
        /// The name must match the resolved form, so "corp\ALICE" matches CORP\alice but "alice"
        /// alone does not. An unmappable SID throws.
        /// </summary>
        public static bool  MatchUserName(string userName, string userDN)
        {
            SecurityIdentifier sid = new SecurityIdentifier(userDN.Split('/')[3]);
            if (sid == null)
            {
                return false;
            }
            NTAccount nt = (NTAccount)sid.Translate(typeof(NTAccount));
            if (userName.ToLower().CompareTo(nt.ToString().ToLower()) == 0)
            {
                return true;
            }
            return false;
        }
 
    }
}
