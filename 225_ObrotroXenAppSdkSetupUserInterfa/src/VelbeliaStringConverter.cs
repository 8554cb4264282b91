/*
 * A binding converter that ignores the bound value and returns the resource string whose key is
 * the converter parameter.
 */
using System;
using System.Globalization;
using Obrotro.Velbelia.Common;

namespace Obrotro.XenApp.SdkSetup.UserInterface
{
    [System.Windows.Data.ValueConversion(typeof(object), typeof(string))]
    class VelbeliaStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter that is not a string is passed on as a null key.
            return VelbeliaResourceManager.GetString(parameter as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the parameter is not a string. A null or empty parameter gives an
            // empty string.
            string param = (string)parameter;
            if (!string.IsNullOrEmpty(param))
            {
                return param;
            }
            return string.Empty;
        }
    }
}
