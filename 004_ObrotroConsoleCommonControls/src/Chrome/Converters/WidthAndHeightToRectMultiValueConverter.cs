using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obrotro.Console.CommonControls.Chrome.Converters
{
    /// <summary>
    /// Multi value converter which takes a width and a height and creates a rectangle.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Multi")]
    public class WidthAndHeightToRectMultiValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert the input values into a rectangle.
        /// </summary>
        /// <param name="values">The width and the height.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">Any parameters.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The rectangle build from the width and the height.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If there is any problem, then try and return some values just to prevent visual designer/runtime issues.
            try
            {
                // Both casts unbox, so values must be exactly doubles; an int, a missing second
                // value or DependencyProperty.UnsetValue during binding setup throws and takes the
                // fallback.
                double width = (double)values[0];
                double height = (double)values[1];

                // A negative width or height makes the Rect constructor throw, which also lands in
                // the fallback.
                return new Rect(0, 0, width, height);
            }
            catch (Exception)
            {
                // A fixed 100 by 50 rectangle keeps the designer and runtime rendering when the
                // inputs are unusable.
                return new Rect(0, 0, 100, 50);
            }
        }

        /// <summary>
        /// Converts a rectangle into a width and a height. This converter does not support this.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">Any parameters.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Never returns, as this conversion is not supported.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; a two-way binding calling this throws.
            throw new NotImplementedException();
        }
    }
}
