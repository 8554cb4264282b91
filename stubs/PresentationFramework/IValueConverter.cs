// Stand-in for WPF's IValueConverter (PresentationFramework) where WPF is absent, so the project's
// binding converters load.
using System.Globalization;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
