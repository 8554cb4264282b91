/*
 * Strips every repeated copy of one string from the start or end of another, comparing ordinally
 * unless a comparison is passed.
 */
using System;

namespace System
{
    public static class StringExtensions
    {
        public static string TrimStartString(this string str, string trimString)
        {
            return TrimStartString(str, trimString, StringComparison.Ordinal);
        }

        public static string TrimStartString(this string str, string trimString, StringComparison comparison)
        {
            // An empty trim string would always match and loop forever, so the input is returned
            // unchanged.
            if (string.IsNullOrEmpty(trimString))
            {
                return str;
            }

            string result = str;
            // This loops so that repeats are all removed: trimming "ab" from "ababx" yields "abx"
            // and then "x".
            while (result.StartsWith(trimString, comparison))
            {
                result = result.Substring(trimString.Length);
            }

            return result;
        }

        public static string TrimEndString(this string str, string trimString)
        {
            return TrimEndString(str, trimString, StringComparison.Ordinal);
        }

        public static string TrimEndString(this string str, string trimString, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(trimString))
            {
                return str;
            }

            string result = str;
            while (result.EndsWith(trimString, comparison))
            {
                // Cuts off the matched suffix's length, so trimming "." from "x.." gives "x." and
                // then "x".
                result = result.Substring(0, result.Length - trimString.Length);
            }

            return result;
        }
    }
}
