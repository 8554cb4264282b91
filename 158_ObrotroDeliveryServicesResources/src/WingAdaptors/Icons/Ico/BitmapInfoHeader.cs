using System.IO;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    /// <summary>
    /// Struct to represent a section within an ICO file.
    /// </summary>
    public struct BITMAPINFOHEADER
    {

        /// <summary>
        /// StructSize is exposed for layout arithmetic; Write below emits the constant 40, never
        /// the biSize property, so a read-back header keeps whatever size the file held.
        /// </summary>
        public static readonly uint StructSize = SIZE_OF_BITMAPINFOHEADER;

        private const uint SIZE_OF_BITMAPINFOHEADER = 40;

        /// <summary>
        /// The size of this struct in the ICO
        /// </summary>
        /// <remarks>Always 40</remarks>
        public uint biSize { get; set; }

        /// <summary>
        /// The width in pixels of the image
        /// </summary>
        public int biWidth { get; set; }

        /// <summary>
        /// The height in pixels of the image - **times two**.
        /// </summary>
        public int biHeight { get; set; }

        /// <summary>
        /// The number of planes - Always 1.
        /// </summary>
        public ushort biPlanes { get; set; }

        /// <summary>
        /// The bit count of the image.
        /// </summary>
        /// <remarks>
        ///	Per the file format specification referenced by <see cref="IcoConverter"/>
        ///	the number of <c>bits per pixel</c>
        /// </remarks>
        public ushort biBitCount { get; set; }

        public uint biCompression { get; set; }

        public uint biSizeImage { get; set; }

        public int biXPelsPerMeter { get; set; }

        public int biYPelsPerMeter { get; set; }

        public uint biClrUsed { get; set; }

        public uint biClrImportant { get; set; }

        /// <summary>
        /// Writes eleven little-endian fields in declaration order, 40 bytes in all, matching
        /// StructSize.
        /// </summary>
        public void Write(Stream output)
        {
            output.Write(SIZE_OF_BITMAPINFOHEADER);
            output.Write(biWidth);
            output.Write(biHeight);
            output.Write(biPlanes);
            output.Write(biBitCount);
            output.Write(biCompression);
            output.Write(biSizeImage);
            output.Write(biXPelsPerMeter);
            output.Write(biYPelsPerMeter);
            output.Write(biClrUsed);
            output.Write(biClrImportant);
        }

        /// <summary>
        /// Missing bytes before the last field read as 0; only a missing biClrImportant makes this
        /// return false, so a short stream that ends earlier still fails here because every later
        /// read also comes back empty.
        /// </summary>
        public bool Read(Stream input)
        {
            this.biSize = input.ReadUint() ?? 0;
            this.biWidth = input.ReadInt() ?? 0;
            this.biHeight = input.ReadInt() ?? 0;
            this.biPlanes = input.ReadUshort() ?? 0;
            this.biBitCount = input.ReadUshort() ?? 0;
            this.biCompression = input.ReadUint() ?? 0;
            this.biSizeImage = input.ReadUint() ?? 0;
            this.biXPelsPerMeter = input.ReadInt() ?? 0;
            this.biYPelsPerMeter = input.ReadInt() ?? 0;
            this.biClrUsed = input.ReadUint() ?? 0;
            var possibleBiClrImportant = input.ReadUint();
            if (!possibleBiClrImportant.HasValue)
            {
                return false;
            }
            this.biClrImportant = possibleBiClrImportant.Value;
            return true;
        }
    }
}
