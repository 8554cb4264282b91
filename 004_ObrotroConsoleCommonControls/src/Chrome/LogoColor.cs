#region Using directives

using System;

#endregion

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Colors for ObrotroLogo.
    /// </summary>
    public enum LogoColor
    {
        /// <summary>
        /// Grey "X" and text, white circle.
        /// </summary>
        Grey,

        /// <summary>
        /// White "X" and text, transparent circle.
        /// </summary>
        White,
    }
}
