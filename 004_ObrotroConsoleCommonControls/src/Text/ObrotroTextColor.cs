#region Using directives

using System;

#endregion

namespace Obrotro.Console.CommonControls.Text
{
    /// <summary>
    /// Colors for ObrotroTextBlock.
    /// </summary>
    public enum ObrotroTextColor
    {
        /// <summary>
        /// Default off-black text. True off-black can be used (60% Grey). 
        /// Can go as high as Black and still be on brand.
        /// </summary>
        Base = 0,

        /// <summary>
        /// Less important or secondary text (40% Grey).
        /// Base is preferred.
        /// </summary>
        Medium = 1,

        /// <summary>
        /// Supporting text (30% Grey). 
        /// Base is preferred. 
        /// </summary>
        /// <remarks><para>
        /// May not be legible in many cases. There are some demands for this
        /// color to be used for "untitled" secondary/supporting text messages.
        /// </para><para>
        /// Do not use for primary text.
        /// </para></remarks>
        Light = 2,

        /// <summary>
        /// Dark teal title for readable text on well-ordered UI's with wide letter spacing.
        /// </summary>
        Title = 3,
    }
}
