using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.Converters
{
   /// <summary>
   /// Converts a boolean value to a dock setting. The parameter provided when attaching this to a binding indicates the 
   /// dock to use when evaluating to true. The opposite dock will then be used when evaluating to false.
   /// </summary>
   public class BooleanToDockConverter : IValueConverter
   {
      /// <summary>
      /// The parameter sets the dock used for true, and false gets the opposite side. With "Left",
      /// true gives Left and false gives Right. A value that is not a boolean counts as false.
      /// </summary>
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         bool result = false;

         if (value is Boolean)
         {
            result = (bool)value;
         }

         // User has incorrectly setup XAML
         Dock argument;
         try
         {
            // A missing or unparseable parameter is a XAML setup error. It surfaces as
            // InvalidCastException that wraps the original exception.
            argument = (Dock) Enum.Parse(typeof (Dock), parameter.ToString());
         }
         catch (Exception e)
         {
            throw new InvalidCastException(string.Format(Resources.Converter_Unrecognised_Parameter_Error, typeof(Dock).FullName), e);
         }

         return result ? argument : OppositeDock(argument);
      }

      /// <summary>
      /// Swaps Top with Bottom and Left with Right. A value outside those four is returned
      /// unchanged.
      /// </summary>
      private static Dock OppositeDock(Dock dock)
      {
         var provideOppositeDock = dock;

         // Employ a swap-case to the opposite dock setting provided
         switch (dock)
         {
            case Dock.Bottom:
               provideOppositeDock = Dock.Top;
               break;
            case Dock.Top:
               provideOppositeDock = Dock.Bottom;
               break;
            case Dock.Left:
               provideOppositeDock = Dock.Right;
               break;
            case Dock.Right:
               provideOppositeDock = Dock.Left;
               break;
         }

         return provideOppositeDock;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }
}
