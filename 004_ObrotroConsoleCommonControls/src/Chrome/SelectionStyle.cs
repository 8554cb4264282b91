#region Using directives

using System;

#endregion

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Selection styles.
    /// </summary>
    public enum SelectionStyle
    {        
        /// <summary>
        /// Simple solid selection color.
        /// </summary>
        Simple = 0,
        
        /// <summary>
        /// Graduated (gradient) selection color
        /// </summary>
        Graduated = 1,

        /// <summary>
        /// Graduated on a dark background
        /// </summary>
        DarkGraduated = 2,
    }
}
