using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// A special <see cref="ColumnDefinition" /> that automatically sizes itself to the appropriate width to display its
    /// child items. Only supports Grid children with static ColumnSpan, no bindings.
    /// </summary>
    public class TextColumnDefinition : ColumnDefinition
    {
        /// <summary>
        /// Makes the theme look up a style keyed by this type instead of the base column's style.
        /// </summary>
        static TextColumnDefinition()
        {
            FrameworkContentElement.DefaultStyleKeyProperty.OverrideMetadata(
                    typeof(TextColumnDefinition),
                    new FrameworkPropertyMetadata(typeof(TextColumnDefinition)));
        }

        /// <summary>
        /// The default constructor
        /// </summary>
        public TextColumnDefinition()
        {
            // The width is worked out once, when the column loads. Text that changes later does
            // not resize the column.
            Loaded += OnTextColumnDefinitionLoaded;
        }

        private void OnTextColumnDefinitionLoaded(object sender, RoutedEventArgs e)
        {
            // A column that is not attached to a Grid keeps the width it was given.
            if (Parent == null)
            {
                return;
            }

            // Only supports Grid
            Grid grid = Parent as Grid;
            if (grid == null)
            {
                return;
            }

            int columnIndex = grid.ColumnDefinitions.IndexOf(this);

            Logger.TraceInfo("TextColumnDefinition.OnTextColumnDefinitionLoaded: This column index is {0}", columnIndex);

            // Find all of the children for this column. This approach does not work if you have dynamic targeting of column spans via data templates
            List<FrameworkElement> children = grid.Children.Cast<FrameworkElement>().Where(child => Grid.GetColumn(child) == columnIndex).ToList();

            Logger.TraceInfo("TextColumnDefinition.OnTextColumnDefinitionLoaded: children count is {0}", children.Count);

            // Stays 0 when no child is supported. The MinWidth check below then decides the width.
            double requiredWidth = 0;

            // Find the longest child width - we will then autosize to this. Columns with multiple spans are ignored
            // because this gets too complicated to account for
            foreach (FrameworkElement child in children)
            {
                // The widest child wins. A Label measuring 80 and a TextBlock measuring 120 in the
                // same column give 120.
                requiredWidth = Math.Max(requiredWidth, GetRequiredWidth(child));
            }

            Logger.TraceInfo("TextColumnDefinition.OnTextColumnDefinitionLoaded: required width is {0}", requiredWidth);

            // Don't allow this to go below MinWidth - the rationale being that it is better to prevent truncation
            // than to ensure the next lowest width
            if (!double.IsNaN(MinWidth) && requiredWidth < MinWidth)
            {
                requiredWidth = MinWidth;
            }

            // Cap off if it gets too long - truncation near MaximumWidth would have to be handled by TextTrimming
            if (!double.IsNaN(MaxWidth) && requiredWidth > MaxWidth)
            {
                // With the WPF defaults (MinWidth 0, MaxWidth infinity) neither clamp has an
                // effect. With MaxWidth set to 200, a measured 250 becomes 200.
                requiredWidth = MaxWidth;
            }

            // Set GridLength Width to forcibly size this column
            Width = new GridLength(requiredWidth);
        }

        /// <summary>
        /// Returns 0 for any child it cannot size, so that child never widens the column.
        /// </summary>
        private double GetRequiredWidth(FrameworkElement element)
        {
            if (Grid.GetColumnSpan(element) > 1)
            {
                // Currently unsupported
                Logger.TraceInfo("TextColumnDefinition.GetRequiredWidth: {0} spans >1 columns", element.GetType().Name);
                return 0;
            }

            // An element that has already been laid out reports its real width, which includes
            // padding and template chrome. Measuring the text is only the fallback.
            if (element.ActualWidth > 0)
            {
                // It is possible to use actual width if you're using templates to specify a control's whole look
                Logger.TraceInfo("TextColumnDefinition.GetRequiredWidth: {0} - returning ActualWidth {1}", element.GetType().Name, element.ActualWidth);
                return element.ActualWidth;
            }

            if (element is Label)
            {
                // Content that is neither a string nor AccessText is measured as empty text and
                // gives width 0.
                string labelContent = string.Empty;
                Label label = element as Label;

                // Extract the string content of the control. Only supports string Content.
                if (label.Content is string)
                {
                    labelContent = label.Content.ToString();
                }
                else if (label.Content is AccessText)
                {
                    labelContent = ((AccessText)label.Content).Text;
                }

                // No formatting information is provided, so construct one from the child that has been provided.
                Typeface typeface = new Typeface(label.FontFamily, label.FontStyle, label.FontWeight, label.FontStretch);

                // The result covers the glyphs only. The label's padding and border are not added.
                double labelWidth = MeasureText(labelContent, typeface, label.FontSize, label.Foreground);

                Logger.TraceInfo("TextColumnDefinition.GetRequiredWidth - Label: {0} - {1}", labelWidth, labelContent);

                return labelWidth;
            }
            
            if (element is TextBlock)
            {
                // Matches Label implementation
                TextBlock tb = element as TextBlock;
                Typeface typeface = new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch);

                double textWidth = MeasureText(tb.Text, typeface, tb.FontSize, tb.Foreground);

                Logger.TraceInfo("TextColumnDefinition.GetRequiredWidth - TextBlock: {0} - {1}", textWidth, tb.Text);

                return textWidth;
            }

            Logger.TraceInfo("TextColumnDefinition.GetRequiredWidth: {0} - element is not supported", element.GetType().Name);
            return 0;
        }

        /// <summary>
        /// Measured in the current UI culture, left to right. FormattedText.Width leaves out
        /// trailing whitespace.
        /// </summary>
        private double MeasureText(string textToMeasure, Typeface typeface, double fontSize, Brush brush)
        {
            FormattedText formattedText = new FormattedText(
                    textToMeasure,
                    System.Globalization.CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    typeface,
                    fontSize,
                    brush);

            return formattedText.Width;
        }
    }
}
