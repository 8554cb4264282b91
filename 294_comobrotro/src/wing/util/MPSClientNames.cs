/*
 * Builds client names of at most MAX_LEN characters and checks names against that limit.
 * fromAccessToken picks a user and domain from the token's concrete type and passes them to
 * fromUserAndDomain. That method joins them as DOMAIN-USER, and when they would not fit it
 * shortens both parts and adds a five-character checksum computed over the full names. Guest
 * tokens get a name built from the current millisecond clock, and generateUnique makes a random
 * name with a "WI_" prefix. isValid and isValidUniqueName are the checks that names from any of
 * these sources can be held to.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;
using com.obrotro.authentication.tokens;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

namespace com.obrotro.wing.util
{
    public static class MPSClientNames
    {
        public static readonly int MAX_LEN = 20;
        /// <summary>
        /// Characters that isValid rejects. Since '+' and '/' are in this list, generateUnique
        /// rewrites them.
        /// </summary>
        private static readonly char[] BAD_CLIENTNAME_CHARS = @"""/\[]:;|=,+*?<>".ToCharArray();

        public static string generateUnique()
        {
            string result = Base64Codec.encode(RandomNumberGenerator.GetRandomBytes(15, true));
            var sb = new StringBuilder(result);

            for (int i = 0; i < sb.Length; i++)
            {
                char ch = sb[i];
                switch (ch)
                {
                    // Swapping '+' for '-' and '/' for '_' keeps the random name clear of
                    // BAD_CLIENTNAME_CHARS.
                    case '+':
                        sb[i] = '-';
                        break;
                    case '/':
                        sb[i] = '_';
                        break;
                    default:
                        continue;
                }
            }
            // "WI_" plus the first MAX_LEN - 3 = 17 encoded characters gives exactly 20. The
            // encoded text must hold at least 17 characters, or Substring throws.
            return "WI_" + sb.ToString().Substring(0, MAX_LEN - 3);
        }

        public static string fromAccessToken(AccessToken token)
        {
            // quite horrible -- would be better if client name were a virtual getter inside access Credentials.
            if (token is GuestToken)
                return forGuestUser();
            // The checks run top to bottom and the first matching type wins. A token matching none
            // of them falls through to UserIdentity with an empty domain.
            if (token is UserDomainPasswordCredentials)
            {
                var udpc = (UserDomainPasswordCredentials) token;
                return fromUserAndDomain(udpc.User, udpc.Domain);
            }
            if (token is UPNCredentials)
            {
                var upnc = (UPNCredentials) token;
                return fromUserAndDomain(upnc.UPN, "");
            }
            if (token is WindowsToken)
            {
                var nltc = (WindowsToken) token;
                return fromUserAndDomain(nltc.ShortUserName, nltc.ShortDomain);
            }
            if (token is SimpleSIDToken)
            {
                var sIDc = (SimpleSIDToken) token;
                return fromUserAndDomain(sIDc.ShortUserName, sIDc.Domain);
            }

            return fromUserAndDomain(token.UserIdentity, "");
        }


        /// <summary>
        ///     Assemble an MPS client name from the supplied user name and
        ///     domain.  If the supplied values won't fit within the MAX_LEN
        ///     character limit that MPS requires when assigning client
        ///     names, then we'll need to truncate them and add enough
        ///     extra info to uniquely identify the user.
        ///     <P />
        ///     This logic bears a lot of similarity to the weird analogous
        ///     logic for generating MPS client names which was added in
        ///     in the Secure Gateway server, something which was needed
        ///     in order to maintain interoperability with that component.
        /// </summary>
        /// <param name="userName">The user's name.</param>
        /// <param name="domain">The user's domain.</param>
        /// <returns>An MPS-client name.</returns>
        public static string fromUserAndDomain(string userName, string domain)
        {
            var sb = new StringBuilder(MAX_LEN);
            userName = userName ?? "";
            domain = domain ?? "";

            userName = userName.ToUpper();
            domain = domain.ToUpper();

            int userLen;
            int domainLen;
            uint uc = 0;
            uint us = 0;
            uint bits = 0;

            bool truncated = false;

            // The names fit when their total length is at most 19, because the '-' separator
            // brings the result to MAX_LEN; for example "CORP" and "ALICE" give "CORP-ALICE".
            if (userName.Length + domain.Length < MAX_LEN)
            {
                userLen = userName.Length;
                domainLen = domain.Length;
            }
            else
            {
                // need to truncate one of these -- prefer to leave in full the domain *or* the user
                truncated = true;
                // Every truncating branch makes domainLen + userLen = 13, so with two dashes and
                // five checksum characters the name is exactly 20 long. For example, domain
                // "EXAMPLEDOMAIN" and user "ADMINISTRATOR" give "EXAMP-ADMINIST-" followed by the
                // checksum.
                if (domain.Length > 5 && userName.Length > 8)
                {
                    domainLen = 5;
                    userLen = 8;
                }
                else
                    if (domain.Length > 5)
                {
                    userLen = userName.Length;
                    // In this branch the user name has at most 8 characters and is kept whole. The
                    // domain gets the rest of the 13, which is shorter than the domain because the
                    // pair did not fit.
                    domainLen = MAX_LEN - 7 - userName.Length;
                }
                else
                {
                    domainLen = domain.Length;
                    userLen = MAX_LEN - 7 - domain.Length;
                }
            }

            sb.Append(domain.Substring(0, domainLen));
            sb.Append('-');
            sb.Append(userName.Substring(0, userLen));

            if (truncated)
            {
                // add checksums etc.
                sb.Append('-');
                // The checksum covers the full uppercased names, not only the kept prefixes. uc is
                // the XOR of the character values, us is their sum, and bits counts their set
                // low-order bits.
                foreach (char c in userName)
                {
                    uint cc = c;
                    // Folds the char's high byte into its low byte, so each user character adds a
                    // value in 0..255. Domain characters below are used unfolded.
                    cc = (cc ^ (cc >> 8)) & 0xff;
                    if (cc < 0)
                        cc += 256;
                    uc ^= cc;
                    us += cc;
                    bits += cc & 1;
                    bits += (cc & 2) >> 1;
                    bits += (cc & 4) >> 2;
                    bits += (cc & 8) >> 3;
                    bits += (cc & 16) >> 4;
                    bits += (cc & 32) >> 5;
                    bits += (cc & 64) >> 6;
                    bits += (cc & 128) >> 7;
                }
                for (int i = 0; i < domain.Length; i++)
                {
                    uint cc = domain[i];
                    if (cc < 0)
                        cc += 256;
                    uc ^= cc;
                    us += cc;
                    bits += cc & 1;
                    bits += (cc & 2) >> 1;
                    bits += (cc & 4) >> 2;
                    bits += (cc & 8) >> 3;
                    bits += (cc & 16) >> 4;
                    bits += (cc & 32) >> 5;
                    bits += (cc & 64) >> 6;
                    bits += (cc & 128) >> 7;
                }


                // The five values pack uc bits 7..3; uc bits 2..0 with us bits 7..6; us bits 5..1;
                // us bit 0 with bits 7..4; and bits 3..0. Each value is at most 31.
                sb = sb.Append(fivebitsToChar((uc & 0xf8) >> 3));
                sb = sb.Append(fivebitsToChar(((uc & 0x7)) + ((us & 0xc0) >> 3)));
                sb = sb.Append(fivebitsToChar((us & 0x3e) >> 1));
                sb = sb.Append(fivebitsToChar((us & 1) + ((bits & 0xf0) >> 3)));
                sb = sb.Append(fivebitsToChar(bits & 0xf));
            }

            return sb.ToString();
        }

        private static char fivebitsToChar(uint fivebits)
        {
            // Values 0..25 map to 'a'..'z' and 26..31 map to '0'..'5'; for example, 3 gives 'd'
            // and 27 gives '1'.
            fivebits = fivebits & 0x3f;
            if (fivebits >= 26)
                return (char) ('0' + (fivebits - 26));
            return (char) ('a' + (fivebits));
        }

        /// <summary>
        ///     Returns the appropriate client name for guest users
        /// </summary>
        /// <returns></returns>
        public static string forGuestUser()
        {
            long t = Utilities.TimeUtilities.CurrentTimeMillis();
            string ts = t.ToString();
            int tsLen = ts.Length;
            int maxLen = tsLen + 5;

            // Substring(tsLen - 16) keeps the last 16 digits whenever the time string has 16 or
            // more digits, so "anon" plus the digits is at most 20 characters. A 13-digit time
            // keeps all its digits, giving 17 characters.
            if (maxLen > MAX_LEN)
            {
                ts = ts.Substring(tsLen + 5 - MAX_LEN - 1);
            }

            return "anon" + ts;
        }

        public static bool isValid(string name)
        {
            // Requires a non-empty name of at most 20 characters that contains no
            // BAD_CLIENTNAME_CHARS and no control characters.
            return !string.IsNullOrEmpty(name)
                   && name.Length <= MAX_LEN
                   && name.IndexOfAny(BAD_CLIENTNAME_CHARS) == -1
                   && !name.Any(ch => char.IsControl(ch));
        }

        public static bool isValidUniqueName(string name)
        {
            // Applies the same emptiness and length bounds as isValid, then leaves the character
            // rule to Strings.isValidString.
            if (string.IsNullOrEmpty(name) || name.Length > MAX_LEN)
                return false;

            return Strings.isValidString(name, false, true, true, "_-");
        }
    }

    public class ParseException : Exception
    {
        public ParseException()
        {
        }

        public ParseException(string message) : base(message)
        {
        }
    }
}
