#region Using directives

using System;

#endregion

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Style options for ObrotroTextBox
    /// </summary>
    public enum TextBoxStyle
    {
        /// <summary>
        /// Standard appearance.
        /// </summary>
        Standard = 0,

        /// <summary>
        /// Contained in a border with a button styled text
        /// on its right (or left in RTL layouts).
        /// </summary>
        WithButton = 1,
    }
}
