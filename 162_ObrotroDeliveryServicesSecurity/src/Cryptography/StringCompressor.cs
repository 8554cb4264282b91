/*
 * Compresses strings with GZip over their UTF-8 bytes and reverses the process. Compress turns an
 * empty string into a zero-length array. Decompress rejects a zero-length array with
 * ArgumentException, so only non-empty strings round-trip. Each call builds its own streams, so
 * the only state shared between calls is the encoder.
 */
#region Using
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

using Obrotro.DeliveryServices.Security.Properties;
#endregion
namespace Obrotro.DeliveryServices.Security.Cryptography
{
    public static class StringCompressor
    {
        #region Private Static Declarations
        /// <summary>
        /// UTF8Encoding(false) writes no byte-order mark, so the compressed bytes hold only the
        /// text.
        /// </summary>
        private static readonly UTF8Encoding Encoder = new UTF8Encoding(false);
        #endregion
        public static byte[] Compress(string toCompress)
        {
            if (null == toCompress)
            {
                throw new ArgumentNullException("toCompress");
            }

            byte[] compressed = new byte[0];
            if (String.IsNullOrEmpty(toCompress))
            {
                return compressed;
            }

            byte[] binaryRepresentation = Encoder.GetBytes(toCompress);
            using (MemoryStream newCompressedArray = new MemoryStream())
            {
                // Passing leaveOpen as true keeps the MemoryStream usable after the GZipStream is
                // closed.
                using (GZipStream compressor = new GZipStream(newCompressedArray, CompressionMode.Compress, true))
                {
                    compressor.Write(binaryRepresentation, 0, binaryRepresentation.Length);
                    // Closing the compressor flushes the final GZip block and footer, so ToArray
                    // must be called after this to get complete output.
                    compressor.Close();
                }

                compressed = newCompressedArray.ToArray();
            }

            return compressed;
        }

        public static string Decompress(byte[] compressed) 
        {
            if (null == compressed)
            {
                throw new ArgumentNullException("compressed");
            }
            if (compressed.Length == 0)
            {
                throw new ArgumentException(Resources.InvalidEmptyCompressedArray);
            }

            string decompressedText = null;
            using (var decompressedStream = new MemoryStream())
            {
                using (MemoryStream compressedStream = new MemoryStream(compressed))
                {
                    // GZipStream throws InvalidDataException when the bytes are not valid GZip
                    // data.
                    using (GZipStream decompressor = new GZipStream(compressedStream, CompressionMode.Decompress))
                    {
                        // Reads in 4096-byte chunks until Read returns 0 at the end of the stream.
                        // For example, 10000 bytes arrive as 4096, 4096 and 1808.
                        byte[] buffer = new byte[4096];
                        int count;

                        while ((count = decompressor.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            decompressedStream.Write(buffer, 0, count);
                        }
                    }
                }

                // The stream is rewound because the writes above left its position at the end.
                decompressedStream.Position = 0;
                // StreamReader decodes as UTF-8 by default, which matches the encoder used by
                // Compress.
                using (StreamReader decompressedTextReader = new StreamReader(decompressedStream))
                {
                    decompressedText = decompressedTextReader.ReadToEnd();
                }
            }

            return decompressedText;
        }
    }
}
