using System;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Base64 that can stand in a URL path segment: '-' and '_' in place of '+' and '/', and no
    /// '=' padding.
    /// </summary>
    public static class UrlPathSafeBase64
    {
        public static string FromBytes(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// Returns null when the text is null or not such Base64.
        /// </summary>
        public static byte[] ToBytes(string text)
        {
            if (text == null || text.IndexOfAny(new[] { '+', '/', '=' }) >= 0 || text.Length % 4 == 1)
            {
                return null;
            }

            string base64 = text.Replace('-', '+').Replace('_', '/').PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
            try
            {
                return Convert.FromBase64String(base64);
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
