/*
 * Value converter that shows an element only when the bound enum value equals the member named by
 * the string converter parameter; ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obrotro.DeliveryServices.Admin.Presentation.Converters
{
   public class EnumToVisibilityConverter : IValueConverter
   {
      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         var enumValue = parameter as string;
         // Collapsed if the value or parameter is missing or the name is not a member of the
         // value's enum type. The check is case-sensitive, so "Error" can match but "error" never
         // does.
         if (value == null || enumValue == null || !Enum.IsDefined(value.GetType(), enumValue))
         {
            return Visibility.Collapsed;
         }

         object listEnumValue = Enum.Parse(value.GetType(), enumValue);
         var visibility = listEnumValue.Equals(value) ? Visibility.Visible : Visibility.Collapsed;
         return visibility;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         return null;
      }

      #endregion
   }
}
