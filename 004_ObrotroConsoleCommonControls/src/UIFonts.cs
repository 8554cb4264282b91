/*
 * Turns the BaseFont and BaseFontList resource strings into FontFamily objects on first read,
 * using one shared converter. Each result is cached in a static field, so later reads return that
 * same instance. Conversion runs again only while the field is still null.
 */
using System;
using System.Windows.Media;
using Obrotro.Console.CommonControls.Properties;

namespace Obrotro.Console.CommonControls
{
    public static class UIFonts
    {
        private static readonly FontFamilyConverter FontFamilyConverter = new FontFamilyConverter();

        private static FontFamily baseFont;
        public static FontFamily BaseFont
        {
            get
            {
                return baseFont ??
                       (baseFont = (FontFamily) FontFamilyConverter.ConvertFrom(Resources.BaseFont));
            }
        }

        private static FontFamily baseFontList;
        public static FontFamily BaseFontList
        {
            get
            {
                return baseFontList ??
                       (baseFontList = (FontFamily) FontFamilyConverter.ConvertFrom(Resources.BaseFontList));
            }
        }
    }
}
