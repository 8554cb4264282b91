namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    using Obrotro.DeliveryServices.ResourcesCommon.Contract;

    /// <summary>
    ///     Desired session window fullscreen
    /// </summary>
    public class DisplaySize
    {
        /// <summary>
        ///     Prevents a default instance of the <see cref="DisplaySize"/> class from being created.
        /// </summary>
        private DisplaySize()
        {
        }

        /// <summary>
        ///     Creates the absolute.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>A new DisplaySize for given dimensions</returns>
        public static DisplaySize CreateAbsolute(int x, int y)
        {
            // Only Absolute sets Dimensions. The other factories leave it at its default, so read
            // Dimensions only when DisplaySizeType is Absolute.
            return new DisplaySize { DisplaySizeType = DisplaySizeType.Absolute, Dimensions = new Rectangle(x, y) };
        }

        /// <summary>
        ///     Creates the percentage.
        /// </summary>
        /// <param name="percent">The percent.</param>
        /// <returns>A new DisplaySize for a given percentage for fullscreen</returns>
        public static DisplaySize CreatePercentage(int percent)
        {
            // The percent value is stored without range checks, so values such as 0 or 150 are
            // kept as given.
            return new DisplaySize { DisplaySizeType = DisplaySizeType.Percentage, Percentage = percent };
        }

        /// <summary>
        ///     Creates the fullscreen.
        /// </summary>
        /// <returns>A new DisplaySize for a fullscreeen session</returns>
        public static DisplaySize CreateFullscreen()
        {
            // FullScreen sets neither Dimensions nor Percentage. Both keep their default values.
            return new DisplaySize { DisplaySizeType = DisplaySizeType.FullScreen };
        }

        /// <summary>
        ///     Creates the seamless.
        /// </summary>
        /// <returns>A new DisplaySize for a seamless session.</returns>
        public static DisplaySize CreateSeamless()
        {
            // Seamless likewise carries only the type. With the private constructor, these
            // factories are the only way to create an instance.
            return new DisplaySize { DisplaySizeType = DisplaySizeType.Seamless };
        }

        /// <summary>
        ///     Gets the display size type.
        /// </summary>
        /// <value>The display size type.</value>
        public DisplaySizeType DisplaySizeType { get; private set; }

        /// <summary>
        ///     Gets the dimensions.
        /// </summary>
        /// <value>The dimensions.</value>
        public Rectangle Dimensions { get; private set; }

        /// <summary>
        ///     Gets the percentage.
        /// </summary>
        /// <value>The percentage.</value>
        public int Percentage { get; private set; }
    }
}
