using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    /// <summary>
    /// Store an image from an icon.  Does not actually store full image, instead
    /// points to a range of data in an existing byte array that contains
    /// a serialized icon.
    /// </summary>
    public class IcoImageEntry
    {
        #region Public Enums

        /// <summary>
        /// Records whether the icon image data is stored as a bitmap or as PNG.
        /// </summary>
        public enum ImageType
        {
            Bitmap,
            Png
        }
        #endregion

        #region Public Properties
       
        /// <summary>
        /// Width, Height and depth are stored as given, with no checks on their ranges.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public int BitDepth { get; set; }
        /// <summary>
        /// Index in the byte array where this image can be found.
        /// </summary>
        public int DataStart { get; set; }
        /// <summary>
        /// Length of the image data.  The image data starts at DataStart
        /// and ends before the index DataStart + DataLength.
        /// </summary>
        public int DataLength { get; set; }
        public IcoImageEntry.ImageType EntryImageType { get; set; }
        #endregion
    }
}
