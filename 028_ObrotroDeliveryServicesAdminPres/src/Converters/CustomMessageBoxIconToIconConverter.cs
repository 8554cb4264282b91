/*
 * Value converter that maps the four message box icons Error, Info, OK and Warning to the matching
 * control icons Error, Information, OK and Warning, and maps them back the same way. In both
 * directions any other value, null, or input of the wrong type yields null instead of throwing, so
 * a binding shows no icon rather than failing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

namespace Obrotro.DeliveryServices.Admin.Presentation.Converters
{
   /// <summary>
   /// Converts between message box icons and control icons.
   /// </summary>
   public class CustomMessageBoxIconToIconConverter : IValueConverter
   {
      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         object result;
         try
         {
            // An unboxing cast: null or a boxed value of another type throws here, and the catch
            // below turns that into null.
            var customMessageBoxIcon = (CustomMessageBoxIcon)value;
            switch (customMessageBoxIcon)
            {
               case CustomMessageBoxIcon.Error:
                  result = Controls.Icon.Error;
                  break;
               case CustomMessageBoxIcon.Info:
                  result = Controls.Icon.Information;
                  break;
               case CustomMessageBoxIcon.OK:
                  result = Controls.Icon.OK;
                  break;
               case CustomMessageBoxIcon.Warning:
                  result = Controls.Icon.Warning;
                  break;

               // Values outside the four named cases, such as an out-of-range number cast to the
               // enum, give null.
               default:
                  result = null;
                  break;
            }
         }
         catch (Exception)
         {
            result = null;
         }

         return result;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         object result;
         try
         {
            // Same pattern as Convert: an unboxing failure is caught and returns null.
            var nonstandardIcon = (Icon)value;
            switch (nonstandardIcon)
            {
               case Icon.Error:
                  result = CustomMessageBoxIcon.Error;
                  break;
               case Icon.Information:
                  result = CustomMessageBoxIcon.Info;
                  break;
               case Icon.OK:
                  result = CustomMessageBoxIcon.OK;
                  break;
               case Icon.Warning:
                  result = CustomMessageBoxIcon.Warning;
                  break;

               default:
                  // Icons with no message box counterpart come back as null.
                  result = null;
                  break;
            }
         }
         catch (Exception)
         {
            result = null;
         }

         return result;
      }

      #endregion
   }
}
