/*
 * Value converter that negates a boolean in both directions, since ConvertBack just calls Convert.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Obrotro.DeliveryServices.Admin.Presentation.Converters
{
   [ValueConversion(typeof (System.Boolean), typeof (System.Boolean))]
   public class BooleanInverter : IValueConverter
   {
      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // Parses the value's text, so both true and "False" work; text that Boolean.Parse rejects
         // throws FormatException, and null passes through.
         return value == null ? null : !Boolean.Parse(value.ToString());
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         return Convert(value, targetType, parameter, culture);
      }

      #endregion
   }
}
