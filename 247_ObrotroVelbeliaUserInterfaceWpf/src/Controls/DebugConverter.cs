/*
 * Value converter that passes values through unchanged in both directions, giving a binding a
 * point where its values can be inspected.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Obrotro.Velbelia.UserInterface.Wpf.Controls
{
    public class DebugConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
