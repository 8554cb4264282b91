using System.IO;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    /// <summary>
    /// This struct represents the data of a single image within en ICO file
    /// </summary>
    public struct ICONIMAGE
    {
        /// <summary>
        /// The metadata of the image within an ICO file.
        /// </summary>
        public BITMAPINFOHEADER icHeader { get; set; }

        /// <summary>
        /// A color lookup table.
        /// </summary>
        public byte[] icColors { get; set; }

        /// <summary>
        /// The body of the image
        /// </summary>
        public byte[] icXOR { get; set; }

        /// <summary>
        /// Appears to be "A bit mask" if set.
        /// </summary>
        public byte[] icAND { get; set; }

        /// <summary>
        /// Null parts are skipped, so only the sections that are set are written, in header,
        /// colours, XOR, AND order.
        /// </summary>
        public void Write(Stream output)
        {
            icHeader.Write(output);
            if (icColors != null)
            {
                output.Write(icColors);
            }
            if (icXOR != null)
            {
                output.Write(icXOR);
            }
            if (icAND != null)
            {
                output.Write(icAND);
            }
        }
    }
}
