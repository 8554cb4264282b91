/*
 * Hashes a resource's icon bytes after gathering them into one memory stream. The full icon data
 * is used when present. Otherwise the raw bytes of each multi-image icon are taken in order, with
 * the single display icon as a fallback.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Works out a thumbprint of a resource's icons: the SHA-1 of its full icon data, or else of
    /// its icon images; null when it has no icon.
    /// </summary>
    public class FullIconHashGenerator
    {
        public string GenerateFullIconHash(Resource resource)
        {
            using (var content = new MemoryStream())
            {
                var fullIcon = resource.GetFullIconData();
                if (fullIcon != null)
                {
                    content.Write(fullIcon.Data, 0, fullIcon.Data.Length);
                }
                else
                {
                    var icons = resource.GetMultiImageIcons();
                    // A null array and an empty one both fall back to the display icon; if there
                    // is no display icon either, the loop writes nothing.
                    if (icons == null || icons.Length == 0)
                    {
                        var displayIcon = resource.GetDisplayIcon();
                        icons = displayIcon == null ? new com.obrotro.wing.Icon[0] : new[] { displayIcon };
                    }
                    foreach (var icon in icons)
                    {
                        content.Write(icon.RawBytes, 0, icon.RawBytes.Length);
                    }
                }

                // This is also reached when icons exist but hold zero bytes, because only the
                // stream length is checked.
                if (content.Length == 0)
                {
                    return null;
                }

                using (var sha = SHA1.Create())
                {
                    // The hex digits come out in upper case with the dashes removed, so bytes 0A
                    // FF give "0AFF"; a SHA-1 digest gives 40 characters.
                    return BitConverter.ToString(sha.ComputeHash(content.ToArray())).Replace("-", string.Empty);
                }
            }
        }
    }
}
