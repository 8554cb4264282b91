using System.IO;
#pragma warning disable 169

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    /// <summary>
    /// Struct to represent a section within an ICO file.
    /// </summary>
    public struct GRPICONDIRENTRY
    {
        /// <summary>
        /// 4 single bytes + 2 ushorts + 2 uints = 4 + 4 + 8 = 16 bytes, the size used to place
        /// image data after the directory.
        /// </summary>
        public static readonly int StructSize = 16;

        /// <summary>
        /// The size of the image - Max 256 pixels.
        /// </summary>
        public byte bWidth { get; set; }

        /// <summary>
        /// The height of the image.
        /// </summary>
        public byte bHeight { get; set; }

        /// <summary>
        /// Number of colors in the image.
        /// </summary>
        public byte bColorCount { get; set; }

        /// <summary>
        /// Reserved. Must be 0.
        /// </summary>
        public byte bReserved { get; set; }

        /// <summary>
        /// The number of color planes in the image.
        /// </summary>
        public ushort wPlanes { get; set; }

        /// <summary>
        /// The number of bits per pixel.
        /// </summary>
        public ushort wBitCount { get; set; }

        /// <summary>
        /// The number of bytes in the image.
        /// </summary>
        public uint dwBytesInRes { get; set; }

        /// <summary>
        /// The offset of the image from the start of the ICO file.
        /// </summary>
        public uint dwImageOffset { get; set; }

        /// <summary>
        /// Order and widths must total StructSize; byte fields go through the single-byte Write
        /// overload.
        /// </summary>
        public void Write(Stream output)
        {
            output.Write(this.bWidth);
            output.Write(this.bHeight);
            output.Write(this.bColorCount);
            output.Write(this.bReserved);
            output.Write(this.wPlanes);
            output.Write(this.wBitCount);
            output.Write(this.dwBytesInRes);
            output.Write(this.dwImageOffset);
        }

        /// <summary>
        /// Earlier fields fall back to 0 when bytes are missing; success hinges on the final offset
        /// field being fully present.
        /// </summary>
        public bool Read(Stream input)
        {
            this.bWidth = input.ReadByteValue() ?? 0;
            this.bHeight = input.ReadByteValue() ?? 0;
            this.bColorCount = input.ReadByteValue() ?? 0;
            this.bReserved = input.ReadByteValue() ?? 0;
            this.wPlanes = input.ReadUshort() ?? 0;
            this.wBitCount = input.ReadUshort() ?? 0;
            this.dwBytesInRes = input.ReadUint() ?? 0;
            var possibleDwImageOffset = input.ReadUint();
            if (!possibleDwImageOffset.HasValue)
            {
                return false;
            }
            this.dwImageOffset = possibleDwImageOffset.Value;
            return true;
        }
    }
}
#pragma warning restore 169
