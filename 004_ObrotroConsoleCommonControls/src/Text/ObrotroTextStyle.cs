/*
 * Enumerates named text styles, from titles and three header levels to label, data, info and
 * splash text. Default numbering makes Base 0 and SplashTitle 12.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Obrotro.Console.CommonControls.Text
{
    /// <summary>
    /// The various text styles available.
    /// </summary>
    public enum ObrotroTextStyle
    {
        Base,
        Title,
        Header1,
        Header2,
        Header3,
        InfoText,
        EmbeddedInfoText,
        FieldLabel,
        DataText,
        Subtext,
        Subtitle,
        SplashBody,
        SplashTitle
    }

}
