namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    using System.IO;
    using DeliveryServices.ResourcesCommon.Models;
    using DeliveryServices.ResourcesCommon.Models.Images;

    /// <summary>
    /// Image available for Resources.
    /// </summary>
    public interface IWingImage
    {
        /// <summary>
        /// Gets the image size.
        /// </summary>
        int Size { get; }

        /// <summary>
        /// Gets the color depth.
        /// </summary>
        int ColorDepth { get; }

        /// <summary>
        /// Convert an image to a desired format.
        /// </summary>
        /// <param name="format">Format for the Image conversion.</param>
        /// <param name="size">Image size (e.g. 64, 128, 256 bits).</param>
        /// <returns>Returns an image content per the requested format, size, color depth.</returns>
        IImageContent Convert(ImageFormat format, int size);

        /// <summary>
        /// Checks if the image is compliant with Icon.
        /// </summary>
        /// <param name="iconFormat">The extracted format from an image (i.e., if the underlying png is incompatible with Icon).</param>
        /// <returns>True if the image is ICO-compliant (and no conversion is needed); false if image needs to be converted.</returns>
        bool IsEmbeddableInIco(OperatingSystemIconFormat iconFormat);

        /// <summary>
        /// Writes an image to a stream.
        /// </summary>
        /// <param name="stream">The outbound icon stream.</param>
        /// <param name="iconFormat">The ref to the extracted format.</param>
        void WriteToIcoStream(Stream stream, OperatingSystemIconFormat iconFormat);
    }
}
