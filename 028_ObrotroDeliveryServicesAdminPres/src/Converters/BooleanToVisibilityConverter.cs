using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.Converters
{
   /// <summary>
   /// Converts a boolean value into a visibility enum value. Specify the opposite visibility as a parameter, as otherwise
   /// type conversion fails. A default of collapsed will be used if no parameter is provided.
   /// </summary>	
   [ValueConversion(typeof (System.Boolean), typeof (System.Windows.Visibility))]
   public class BooleanToVisibilityConverter : IValueConverter
   {
      #region IValueConverter Members

      /// <summary>
      /// A value that is not a boolean counts as false. The parameter picks the hidden state,
      /// matched without regard to case, so "hidden" gives Hidden. Without a parameter it gives
      /// Collapsed.
      /// </summary>
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         bool visible = false;

         if (value is Boolean)
         {
            visible = (bool)value;
         }

         // default to collapsing if not specified
         Visibility invisibleEnum = Visibility.Collapsed;

         // Expected to be a string conversion, as otherwise type converter fails
         if (parameter != null)
         {
            // User has incorrectly setup XAML
            try
            {
               invisibleEnum = (Visibility)Enum.Parse(typeof(Visibility), parameter.ToString(), true);
            }
            catch (Exception e)
            {
               throw new InvalidCastException(string.Format(Resources.Converter_Unrecognised_Parameter_Error, typeof(Visibility).FullName, e));
            }
         }

         return visible ? Visibility.Visible : invisibleEnum;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         Visibility result;

         try
         {
            // The value must name a Visibility member, case ignored. A null or unknown value ends
            // up as InvalidCastException.
            result = (Visibility) Enum.Parse(typeof (Visibility), value.ToString(), true);
         }
         catch (Exception e)
         {
            throw new InvalidCastException(string.Format(Resources.Converter_Unrecognised_Value_Error, typeof(Visibility).FullName), e);
         }

         // Hidden and Collapsed both map back to false.
         return result == Visibility.Visible;
      }

      #endregion
   }
}
