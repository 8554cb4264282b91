/*
 * Converter that ignores the bound value and returns the localised string whose resource key is
 * passed as the converter parameter. Converting back yields the key itself, or an empty string
 * when no key is given.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.UserInterface.Wpf.Controls
{
    [ValueConversion(typeof(object), typeof(string))]
    public class VelbeliaStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return VelbeliaResourceManager.GetString(parameter as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string resKey = (string)parameter;
            if (!string.IsNullOrEmpty(resKey))
            {
                return resKey;
            }
            return string.Empty;
        }
    }
}
