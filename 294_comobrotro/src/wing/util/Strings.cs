using System;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.Logging;
using System.Linq;

namespace com.obrotro.wing.util {
    public static class Strings {
        /// <summary>
        /// Two nulls count as equal; one null never equals a string.
        /// </summary>
        public static bool EqualsIgnoreCase(this string a, string b) {
            if (a == null || b == null) {
                return a == null && b == null;
            }
            return string.Compare(a, b, true) == 0;
        }

        public static bool IsEmptyOrWhitespace(this string str) {
            return string.IsNullOrEmpty(str) || str.Trim().Length == 0;
        }
        
        /// <summary> Searches for any characters that are not allowed in the string</summary>
        /// <param name="str">the string to verify</param>
        /// <param name="allowLetters">true if this allows any letter</param>
        /// <param name="allowDigits">true if this allows any digit</param>
        /// <param name="allowLatinLetters">true if this allows the Latin letters A-Z and a-z</param>
        /// <param name="otherChars">any other characters as a string</param>
        /// <returns>true if str is valid, false otherwise</returns>
        public static bool isValidString(string str, bool allowLetters, bool allowDigits, bool allowLatinLetters, string otherChars) {
            bool isValid = true;
            if(str == null) return true;
            if(otherChars==null) otherChars = string.Empty;
            // Stops at the first disallowed character; a null or empty string counts as valid.
            for(int i = 0; isValid && i < str.Length; i++) {
                isValid = false; 
                char c = str[i];
                bool isOtherChar = (otherChars.IndexOf(c) != -1);
                bool isLatinLetter = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
                bool isLetter = System.Char.IsLetter(c);
                bool isDigit = System.Char.IsDigit(c);
                isValid |= allowLetters ? isLetter : false;
                isValid |= allowDigits ? isDigit : false;
                isValid |= allowLatinLetters ? isLatinLetter : false;
                isValid |= isOtherChar;
            }
            return isValid;
        }

        /// <summary> This method calls obj.ToString(), but if obj is a null
        /// reference, this returns valueIfNull instead.</summary>
        /// <param name="obj">any object</param>
        /// <param name="valueIfNull">returned if obj is null</param>
        /// <returns>obj.ToString() if obj isn't null, valueIfNull otherwise</returns>
        public static string toStringWithDefault(this object obj, string valueIfNull) {
            if (obj == null)
                return valueIfNull;
            else
                return obj.ToString();
        }

        public static int[] parseIpAddress(string ipAddress) {
            if (ipAddress == null) {
                return null;
            }
            string[] ipAddressParts = ipAddress.Split('.');
            if (ipAddressParts.Length != 4) {
                return null;
            }
            var ipParts = new byte[4];
            // byte.TryParse accepts surrounding whitespace and a leading sign, so " 1" or "+1"
            // pass as parts.
            if (ipAddressParts.Where((t, i) => !byte.TryParse(t, out ipParts[i])).Any()) {
                return null;
            }
            return ipParts.Select(e => (int) e).ToArray();
        }

        public static bool isValidIpAddress(string ipAddress) {
            return parseIpAddress(ipAddress) != null;
        }
    }
}
