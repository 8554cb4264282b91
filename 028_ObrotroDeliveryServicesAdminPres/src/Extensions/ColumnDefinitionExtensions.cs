using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Extensions
{
    /// <summary>
    /// Provides extensions to standard <see cref="ColumnDefinition"/> functinoality.
    /// </summary>
    public sealed class ColumnDefinitionExtensions : DependencyObject
    {
        /// <summary>
        /// Attached property read by GridExtensions. It only takes effect on a Grid whose
        /// UseMaxWidthPercents is set.
        /// </summary>
        public const string MaxWidthPercentPropertyName = "MaxWidthPercent";
        /// <summary>
        /// Any value of zero or less, including this default, means the column has no width cap.
        /// </summary>
        public const double DefaultMaxWidthPercent = -1.0;
        public static readonly DependencyProperty MaxWidthPercentProperty;

        static ColumnDefinitionExtensions()
        {
            MaxWidthPercentProperty = DependencyProperty.RegisterAttached(MaxWidthPercentPropertyName,
                typeof (double), typeof (ColumnDefinitionExtensions),
                new UIPropertyMetadata(DefaultMaxWidthPercent));
        }

        /// <summary>
        /// Gets the maximum percent width of a column.
        /// </summary>
        public static double GetMaxWidthPercent(DependencyObject column)
        {
            return (double) column.GetValue(MaxWidthPercentProperty);
        }

        /// <summary>
        /// Sets the maximum percent width of a column.
        /// </summary>
        public static void SetMaxWidthPercent(DependencyObject column, double value)
        {
            column.SetValue(MaxWidthPercentProperty, value);
        }
    }
}
