/*
 * Both directions pass straight to the framework's Convert Base64 methods, keep no state and
 * reverse each other.
 */
using System;

namespace com.obrotro.wing.util {
    /// <summary>
    /// Standard Base64 text of bytes.
    /// </summary>
    public static class Base64Codec {
        public static string encode(byte[] data) {
            return Convert.ToBase64String(data);
        }

        public static byte[] decode(string text) {
            // Invalid Base64 text throws FormatException, and null text throws
            // ArgumentNullException.
            return Convert.FromBase64String(text);
        }
    }
}
