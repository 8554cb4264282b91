/*
 * Encodes an id as UrlPathSafeBase64 text over its UTF-8 bytes, and decodes such text back to a
 * string the same way.
 */
using System;
using System.Text;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers
{
    public static class IdSanitiser
    {
        private static readonly Encoding Encoding = new UTF8Encoding(false);

        public static string GetSanitisedId(string rawId)
        {
            if (rawId == null)
            {
                throw new ArgumentNullException("rawId");
            }

            // For example the id é becomes the two bytes C3 A9 before encoding.
            return UrlPathSafeBase64.FromBytes(Encoding.GetBytes(rawId));
        }

        public static string GetRawId(string sanitisedId)
        {
            byte[] bytes = UrlPathSafeBase64.ToBytes(sanitisedId);
            // A null result from ToBytes gives null here rather than throwing.
            return bytes != null ? Encoding.GetString(bytes) : null;            
        }
    }
}
