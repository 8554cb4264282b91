using System;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Represents an icon type, i.e. a combination of format, pixel depth and size.
    /// </summary>
    public class IconType
    {
        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="size">size of icon in pixels</param>
        /// <param name="bpp">the color depth of the icon in bits per pixel</param>
        /// <param name="format">the format of the icon (e.g. png)</param>
        public IconType(int size, int bpp, String format)
        {
            // Each argument is checked in order, and the first invalid one decides which exception
            // message is raised.
            if (size <= 0)
            {
                throw new ArgumentException("IconType size must be greater than zero");
            }
            if (bpp <= 0)
            {
                throw new ArgumentException("IconType bpp must be greater than zero");
            }
            if (format == null)
            {
                throw new ArgumentException("IconType format cannot be null");
            }
            this.Size = size;
            this.Bpp = bpp;
            this.Format = format;
        }

        /// <summary>
        /// Returns the size of the image (in pixels).
        /// </summary>
        /// <returns>size (in pixels)</returns>
        public int Size { get; private set; }

        /// <summary>
        /// Returns the color depth of the image (in bits per pixel).
        /// </summary>
        public int Bpp { get; private set; }

        /// <summary>
        /// Returns the format of the image (e.g. png).
        /// </summary>
        public String Format { get; private set; }

    }
}
