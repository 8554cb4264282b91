using System;
using System.Globalization;
using System.Windows.Data;

namespace Obrotro.DeliveryServices.Admin.Presentation.Converters
{
   /// <summary>
   /// Gives the percentage named by the parameter of a width: 800 with parameter 25 gives 200.
   /// </summary>
   public class PercentageConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         return System.Convert.ToDouble(value, culture) * System.Convert.ToDouble(parameter, culture) / 100.0;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }
}
