/*
 * Turns a count into Visible or Collapsed for one-way bindings; ConvertBack always throws
 * NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Converters
{
    /// <summary>
    /// Converts an items count to a visibility, optionally inverted.
    /// </summary>
    public class ItemsCountToVisibilityConverter:IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ItemsControl's Count
            int itemsCount = (value is int) ? (int)value : 0;

            // Has items?
            bool hasItems = (itemsCount > 0);

            // Is to invert?
            string param = parameter as string;
            // Any parameter other than the string Invert, in any letter case, leaves the mapping
            // uninverted, and that includes a null parameter.
            bool toInvert = ((param!=null) && (param.Equals("Invert", StringComparison.InvariantCultureIgnoreCase)));
            // A value that is not an int counts as 0. Count 3 without Invert gives true^false,
            // which is Visible. Count 3 with Invert gives true^true, which is Collapsed. Count 0
            // with Invert gives Visible.
            bool result = hasItems ^ toInvert;

            return result ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
