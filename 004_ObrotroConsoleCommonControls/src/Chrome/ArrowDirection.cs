namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Direction of the arrow that a scroll bar button draws.
    /// </summary>
    public enum ArrowDirection
    {
        /// <summary>
        /// The arrow points left.
        /// </summary>
        Left = 0,
    }
}
