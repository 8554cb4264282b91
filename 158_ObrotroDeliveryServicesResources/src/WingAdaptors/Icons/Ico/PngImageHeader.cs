using System.IO;
using System.Linq;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    /// <summary>
    /// Verify a png image and read its Header for width and 
    /// height if it's valid.
    /// </summary>
    public class PngImageHeader
    {
        #region Constants and Fields

        private static readonly byte[] pngPrefixBytes = new byte[] { 0x89,
                                                                     0x50, // P
                                                                     0x4E, // N
                                                                     0x47, // G
                                                                     0x0D,
                                                                     0x0A,
                                                                     0x1A,
                                                                     0x0A };

        private static readonly byte[] ihdrChunkTypeBytes = new byte[] { 0x49, // I
                                                                         0x48, // H
                                                                         0x44, // D
                                                                         0x52 }; // R
        #endregion

        #region Public Properties

        public int Width { get; private set; }
        public int Height { get; private set; }

        #endregion

        #region Public Methods

        public bool Read(Stream stream)
        {
            // Both stay -1 whenever Read returns false, so -1 marks a failed read.
            Width = -1;
            Height = -1;

            // The 8-byte signature is checked byte by byte. A mismatch or end of stream stops the
            // read.
            if (!VerifyBytes(stream, pngPrefixBytes))
            {
                return false;
            }

            // Size of the following chunk of data.
            uint? ihdrChunkLen = stream.ReadUint();
            // The chunk length is only checked to be present; its value is never used. Note that
            // it is read with ReadUint, not with ReadPngUint.
            if (!ihdrChunkLen.HasValue)
            {
                return false;
            }

            // The next 4 bytes should be 'IHDR'
            VerifyBytes(stream, ihdrChunkTypeBytes); 

            // Width and height are the first two big-endian fields of the IHDR data.
            uint? width = ReadPngUint(stream);
            uint? height = ReadPngUint(stream);

            if ((width == null) || (height == null))
            {
                return false;
            }

            // Casting to int turns values above int.MaxValue into negative numbers.
            Width = (int)(width.Value);
            Height = (int)(height.Value);
            return true;
        }

        #endregion

        #region Methods

        // http://www.w3.org/TR/PNG/#1PNG-file-signature
        private static uint? ReadPngUint(Stream stream)
        {
            // PNG stores integers big-endian, so the first byte read is the most significant. For
            // example, 00 00 01 00 gives 256.
            int byte0 = stream.ReadByte(); // msb
            int byte1 = stream.ReadByte();
            int byte2 = stream.ReadByte();
            int byte3 = stream.ReadByte(); // lsb

            // ReadByte returns -1 at end of stream, so any missing byte yields null.
            if ((byte0 < 0) || (byte1 < 0) || (byte2 < 0) || (byte3 < 0))
            {
                return null;
            }
            else
            {
                uint width = (uint)(((byte3 << 0) |
                                (byte2 << 8) |
                                (byte1 << 16) |
                                (byte0 << 24)));
                return width;
            }
        }

        /// <summary>
        /// Verify that the bytes following the current stream position are equal to those
        /// found in the expected bytes.
        /// </summary>
        /// <param name="stream">The stream whose bytes are to be checked.</param>
        /// <param name="expectedBytes">The expected values.</param>
        /// <returns>True if all expected bytes matched, False if not.</returns>
        private static bool VerifyBytes(Stream stream, byte[] expectedBytes)
        {
            // All stops at the first mismatch. The stream is then left partway through the
            // expected bytes, and a short stream compares -1, which never matches.
            return expectedBytes.All(expectedByte => expectedByte == stream.ReadByte());
        }

        #endregion
    }
}
