using System.IO;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    /// <summary>
    /// The header for a .bmp file.
    /// <remarks>
    /// Based on: http://msdn.microsoft.com/en-us/library/dd183374(VS.85).aspx
    /// </remarks>
    /// </summary>
    public class BMPFILEHEADER
    {
        #region Constructors and Destructor

        /// <summary>
        /// Instantiate the BMPFILEHEADER object with the default value.
        /// </summary>
        public BMPFILEHEADER()
        {
            // A new header starts with the bitmap magic and zeroed creator fields. Size and Offset
            // stay zero until they are set.
            this.Magic = DefaultMagicValue;
            this.Creator1 = 0;
            this.Creator2 = 0;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the expected size of this structure in bytes.
        /// </summary>
        public static readonly uint StructSize = 14;

        /// <summary>
        /// Gets or sets the magic ushort (2-byte value) identifying the file format.
        /// </summary>
        public ushort Magic { get; set; }

        /// <summary>
        /// Gets or sets the size of the file, in bytes.
        /// </summary>
        public uint Size { get; set; }

        /// <summary>
        /// Gets or sets the first bitmap-creator-defined file size field.
        /// </summary>
        public ushort Creator1 { get; set; }

        /// <summary>
        /// Gets or sets the second bitmap-creator-defined file size field.
        /// </summary>
        public ushort Creator2 { get; set; }

        /// <summary>
        /// Gets or sets the offset or where the actual bitmap bytes can be found (byte offset).
        /// </summary>
        public uint Offset { get; set; }

        #endregion

        #region Constants and Fields

        /// <summary>
        /// The value of the magic field.  See http://en.wikipedia.org/wiki/Magic_number_(programming)#Magic_numbers_in_files.
        /// </summary>
        private const ushort DefaultMagicValue = 0x4D42; // Magic value, 'BM'

        #endregion

        #region Public Methods

        /// <summary>
        /// Write out this object to the specified output.
        /// </summary>
        /// <param name="output">The stream to write to.</param>
        public void Write(Stream output)
        {
            // The field order follows the 14-byte file header: 2 + 4 + 2 + 2 + 4 bytes. Changing
            // the order corrupts the output.
            output.Write(this.Magic);
            output.Write(this.Size);
            output.Write(this.Creator1);
            output.Write(this.Creator2);
            output.Write(this.Offset);
        }

        /// <summary>
        /// Read in the bytes from this input source.
        /// </summary>
        /// <param name="input">The stream to read from.</param>
        /// <returns>True on success.</returns>
        public bool Read(Stream input)
        {
            // A short read leaves a field at zero instead of failing. Success is judged only by
            // whether the last field, Offset, was read.
            this.Magic = input.ReadUshort() ?? 0;
            this.Size = input.ReadUint() ?? 0;
            this.Creator1 = input.ReadUshort() ?? 0;
            this.Creator2 = input.ReadUshort() ?? 0;

            var ret = input.ReadUint();
            this.Offset = ret ?? 0;

            // A truncated stream that still supplies the final four bytes counts as success, and
            // the magic value is never checked.
            return ret != null;
        }

        #endregion
    }
}
