using System;
using System.Text;

namespace com.obrotro.wing.util {
    /// <summary>
    /// The encodings of the XML protocols: Base64 for icons and hashes, and for passwords and
    /// ids a byte-wise XOR with a key and the "A to P" text form, in which each byte becomes two
    /// letters from 'A' to 'P', high half first.
    /// </summary>
    public static class ObrotroCodec {
        public static char[] b64Encode(byte[] data) {
            return Convert.ToBase64String(data).ToCharArray();
        }

        public static byte[] base64Decode(char[] data) {
            return Convert.FromBase64CharArray(data, 0, data.Length);
        }

        public static byte[] encodeXOR(byte[] data, byte key) {
            var result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++) {
                result[i] = (byte)(data[i] ^ key);
            }
            return result;
        }

        public static byte[] decodeXOR(byte[] data, byte key) {
            return encodeXOR(data, key);
        }

        public static string encodeAtoP(byte[] data) {
            var text = new StringBuilder(data.Length * 2);
            foreach (byte b in data) {
                text.Append((char)('A' + (b >> 4)));
                text.Append((char)('A' + (b & 0x0F)));
            }
            return text.ToString();
        }

        /// <summary>
        /// Throws FormatException for text of odd length or with a letter outside 'A' to 'P'.
        /// </summary>
        public static byte[] decodeAtoP(string text) {
            if (text.Length % 2 != 0) {
                throw new FormatException("A to P text has an odd length");
            }
            var data = new byte[text.Length / 2];
            for (int i = 0; i < data.Length; i++) {
                data[i] = (byte)((Nibble(text[2 * i]) << 4) | Nibble(text[2 * i + 1]));
            }
            return data;
        }

        private static int Nibble(char c) {
            if (c < 'A' || c > 'P') {
                throw new FormatException("Not an A to P letter: " + c);
            }
            return c - 'A';
        }
    }
}
