namespace Obrotro.Console.CommonControls.Spacers
{
    /// <summary>
    /// Kind of indent that an indent column generates; it determines the size and image of the indent.
    /// </summary>
    public enum IndentedSectionType
    {
        /// <summary>
        /// The standard indent.
        /// </summary>
        StandardIndent = 0,
    }
}
