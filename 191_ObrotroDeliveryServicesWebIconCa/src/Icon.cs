/*
 * Holds one icon's id, size, MIME type and image bytes, all set once by the constructor.
 */
using System;

namespace Obrotro.DeliveryServices.Web.IconCache
{
    [Serializable]
    public class Icon
    {
        public string Id { get; private set; }
        public int Size { get; private set; }
        public string MimeType { get; private set; }
        public byte[] PngBytes { get; private set; }

        public Icon(string id, int size, byte[] pngBytes, string mimetype)
        {
            Id = id;
            Size = size;
            MimeType = mimetype;
            // The bytes may be null, which the file cache stores as -1.
            PngBytes = pngBytes;
        }
    }
}
