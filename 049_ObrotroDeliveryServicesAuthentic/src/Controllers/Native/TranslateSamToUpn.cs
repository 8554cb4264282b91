/*
 * Converts a "DomainName\SamAccountName" account name into a user principal name by calling
 * TranslateName from Secur32.dll.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.Native
{
    internal static class TranslateSamToUpn
    {
        [Flags]
        public enum EXTENDED_NAME_FORMAT
        {
            NameUnknown = 0,
            NameFullyQualifiedDN = 1,
            NameSamCompatible = 2,
            NameDisplay = 3,
            NameUniqueId = 6,
            NameCanonical = 7,
            NameUserPrincipal = 8,
            NameCanonicalEx = 9,
            NameServicePrincipal = 10,
            NameDnsDomain = 12
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a call failed, and the return
        /// value is marshalled as a one-byte boolean.
        /// </summary>
        [DllImport("Secur32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool TranslateName(string lpAccountName, EXTENDED_NAME_FORMAT AccountNameFormat, EXTENDED_NAME_FORMAT DesiredNameFormat, StringBuilder lpTranslatedName, ref uint nSize);

        /// <summary>
        /// Convert a SAM type UPN to a user principal name
        /// </summary>
        /// <param name="samName">The SAM UPN</param>
        /// <returns>A user principle name (UPN)</returns>
        public static string Translate(string samName)
        {
            // An empty string is rejected with ArgumentNullException as well as null.
            if (string.IsNullOrEmpty(samName))
            {
                throw new ArgumentNullException("samName");
            }

            String upn = null;
            StringBuilder sb = new StringBuilder(1024);
            // The size starts at the builder's 1024-character capacity and is passed by reference,
            // so the call can update it.
            uint size = (uint)sb.Capacity;
            // lpAccountName uses the "DomainName\SamAccountName" format
            if (TranslateName(samName, EXTENDED_NAME_FORMAT.NameSamCompatible, EXTENDED_NAME_FORMAT.NameUserPrincipal, sb, ref size))
            {
                upn = sb.ToString();
            }
            // The result is null when TranslateName returns false, so callers must check for null
            // instead of expecting an exception.
            return upn;
        }
    }
}
