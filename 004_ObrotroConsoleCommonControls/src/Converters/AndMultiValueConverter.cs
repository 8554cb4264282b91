/*
 * Combines the bound values of a MultiBinding with logical AND, and supports only the forward
 * direction.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Obrotro.Console.CommonControls.Converters
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Multi", Justification = "This is an implementation of a MultiValueConverter, Multi is the right word to use.")]
    public class AndMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any entry that is not a bool makes the whole result false.
            if (values.Any(x => !(x is bool)))
            {
                return false;
            }
            // An empty array yields the seed, true, and {true, false} yields false.
            return values.Cast<bool>().Aggregate(true, (current, value) => current && value);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
