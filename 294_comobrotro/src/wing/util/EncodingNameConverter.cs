using System;
using System.Collections.Generic;
using System.Text;

namespace com.obrotro.wing.util
{
    /// <summary>
    ///     Class for converting encoding names from ICA encoding names to IANA
    ///     encoding names
    /// </summary>
    public static class EncodingNameConverter
    {
        /// <summary>
        ///     A map of ICA encoding name to IANA encoding name
        /// </summary>
        private static readonly Dictionary<string, string> icaToIana;

        /// <summary>
        ///     A map of IANA encoding name to ICA encoding name
        /// </summary>
        private static readonly Dictionary<string, string> ianaToIca;

        private static readonly Dictionary<string, Encoding> ianaToEncoding;

        // The ICA and IANA name is not always same..
        // This class gives the right one to use in given context.

        /// <summary>
        ///     ICA name for ISO 8859 encoding
        /// </summary>
        public static readonly string IcaEncIso88591 = "ISO8859_1";

        /// <summary>
        ///     ICA name for utf-8
        /// </summary>
        public static readonly string IcaEncUtf8 = "UTF8";

        /// <summary>
        ///     ICA name for sjis
        /// </summary>
        public static readonly string IcaEncSjis = "SJIS";

        /// <summary>
        ///     ICA name for Euc-jp
        /// </summary>
        public static readonly string IcaEncEucjp = "EUC-JP";

        /// <summary>
        ///     IANA name for ISO 8859 encoding.
        /// </summary>
        private const string IanaEncIso88591 = "iso-8859-1";

        /// <summary>
        ///     IANA name for utf-8
        /// </summary>
        private const string IanaEncUtf8 = "utf-8";

        /// <summary>
        ///     IANA name for sjis
        /// </summary>
        private const string IanaEncSjis = "shift_jis";

        /// <summary>
        ///     IANA name for Eucjp
        /// </summary>
        private const string IanaEncEucjp = "euc-jp";

        /// <summary>
        ///     Static initialization, this build minimal structure by linking
        ///     encoding and filling initial maps
        /// </summary>
        static EncodingNameConverter()
        {
            // Only UTF-8 gets its own instance, built without a byte order mark; the other names
            // are resolved by Encoding.GetEncoding when the class is first used.
            var encodings = new[]
                               {
                                   new {Ica = IcaEncUtf8, Iana = IanaEncUtf8, Encoding = (Encoding) new UTF8Encoding(false)},
                                   new {Ica = IcaEncIso88591, Iana = IanaEncIso88591, Encoding = (Encoding) null},
                                   new {Ica = IcaEncEucjp, Iana = IanaEncEucjp, Encoding = (Encoding) null},
                                   new {Ica = IcaEncSjis, Iana = IanaEncSjis, Encoding = (Encoding) null}
                               };

            // All three maps ignore case, so "utf8" and "UTF8" find the same entry.
            icaToIana = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            ianaToIca = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            ianaToEncoding = new Dictionary<string, Encoding>(StringComparer.OrdinalIgnoreCase);

            foreach (var entry in encodings)
            {
                icaToIana.Add(entry.Ica, entry.Iana);
                ianaToIca.Add(entry.Iana, entry.Ica);
                // Fails type initialization if the platform cannot resolve an IANA name, which
                // makes every later use of this class throw.
                ianaToEncoding.Add(entry.Iana, entry.Encoding ?? Encoding.GetEncoding(entry.Iana));
            }
        }

        /// <summary>
        ///     ICA Encoding to IANA encoding
        /// </summary>
        /// <param name="icaEnc">ICA encoding</param>
        /// <returns>IANA encoding</returns>
        /// <exception cref="UnsupportedEncodingException">When specified encoding is not supported.</exception>
        /// <example>For example UTF8 converts to utf-8</example>
        public static string ICAtoIANA(string icaEnc)
        {
            string iana;

            // A null name throws ArgumentNullException from the dictionary, not
            // UnsupportedEncodingException.
            if (!icaToIana.TryGetValue(icaEnc, out iana))
                throw new PublicAPI.Utilities.UnsupportedEncodingException(icaEnc);

            return iana;
        }

        /// <summary>
        /// Returns the shared Encoding for an ICA name, for example "SJIS" gives the shift_jis
        /// encoding; unknown names throw as ICAtoIANA does.
        /// </summary>
        public static Encoding ICAtoEncoding(string icaEnc)
        {
            string iana = ICAtoIANA(icaEnc);
            // Cannot miss, because every IANA value in icaToIana was also added to ianaToEncoding.
            return ianaToEncoding[iana];
        }
    }
}
