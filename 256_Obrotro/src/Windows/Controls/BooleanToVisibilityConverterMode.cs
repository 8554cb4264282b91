namespace Obrotro.Windows.Controls
{
    #region BooleanToVisibilityConverterMode enum

    /// <summary>
    /// Specifies possible states for a <see cref="BooleanToVisibilityConverter"/> object.
    /// </summary>
    public enum BooleanToVisibilityConverterMode
    {
        /// <summary>
        /// Causes the converter to return collapsed visibility for false values.
        /// </summary>
        FalseCollapsed = 0,

        /// <summary>
        /// Causes the converter to return hidden visibility for false values.
        /// </summary>
        FalseHidden = 1,

        /// <summary>
        /// Causes the converter to return collapsed visibility for true values.
        /// </summary>
        TrueCollapsed = 2,

        /// <summary>
        /// Causes the converter to return hidden visibility for true values.
        /// </summary>
        TrueHidden = 3,
    }

    #endregion
}
