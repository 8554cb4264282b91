/*
 * Lets XAML bindings show localized text chosen by the converter parameter, not by the bound
 * value.
 */
using Obrotro.Velbelia.Common;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Converters
{
    [ValueConversion(typeof(object), typeof(string))]
    public class VelbeliaStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value is ignored, and a parameter that is not a string becomes null
            // through the as cast before the lookup.
            return VelbeliaResourceManager.GetString(parameter as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string resourceFormatter = (string)parameter;
            if(!string.IsNullOrEmpty(resourceFormatter))
            {
                // The parameter string itself goes back to the source, or an empty string when it
                // is absent.
                return resourceFormatter;
            }
            return string.Empty;
        }
    }
}
