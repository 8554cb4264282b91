#region Using directives

using System;

#endregion

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Visual styles for buttons or other controls that support the style.
    /// </summary>
    public enum VisualStyle
    {
        /// <summary>
        /// Standard appearances for light backgrounds.
        /// </summary>
        Light = 0,

        /// <summary>
        /// Styles for applying over dark backgrounds.
        /// </summary>
        Dark = 1,

        /// <summary>
        /// A light button on a dark background is used to
        /// simply call out a button's presence.
        /// </summary>
        /// <remarks>
        /// <para>This is not intended for primary user actions,
        /// but intermediate level calls to action embedded within
        /// a UI.</para>
        /// </remarks>
        CallToAction = 2,
    }
}
