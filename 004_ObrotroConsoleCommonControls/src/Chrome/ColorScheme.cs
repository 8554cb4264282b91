namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Colour scheme of a split button container.
    /// </summary>
    public enum ColorScheme
    {
        /// <summary>
        /// Blue.
        /// </summary>
        Blue = 0,
    }
}
