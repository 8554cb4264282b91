/*
 * Value converter that returns true exactly when the bound value is null; ConvertBack throws
 * NotSupportedException, so it only suits one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Obrotro.DeliveryServices.Admin.Presentation.Converters
{
   public class IsNullConverter : IValueConverter
   {
      #region IValueConverter Members 

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         return (value == null);
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }

      #endregion
   }
}
