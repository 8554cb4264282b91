/*
 * Passes a wizard page index between its numeric form in bindings and the enum type the binding
 * source expects.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Page = System.Windows.Controls.Page;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Converters
{
    [ValueConversion(typeof(WizardPageIndexToIntConverter), typeof(int))]
    public class WizardPageIndexToIntConverter : IValueConverter
    {
        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            // Unboxing needs a boxed int or an int-backed enum; null or any other type throws
            // here.
            var pageIndex = (int)value;

            return pageIndex;
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            // targetType must be an enum. For example, 2 yields the member whose value is 2, or an
            // unnamed value of that enum if no member has it.
            return Enum.ToObject(targetType, value);
        }
    }
}
