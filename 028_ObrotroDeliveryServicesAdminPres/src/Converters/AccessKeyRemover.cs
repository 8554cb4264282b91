/*
 * One-way value converter that strips access-key underscores from text; ConvertBack throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Obrotro.DeliveryServices.Admin.Presentation.Converters
{
   [ValueConversion(typeof (System.String), typeof (System.String))]
   public class AccessKeyRemover : IValueConverter
   {
      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // Every underscore is removed, so "_File" becomes "File" and "Save__As" becomes "SaveAs";
         // null stays null.
         return value == null ? null : value.ToString().Replace("_", "");
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }

      #endregion
   }
}
