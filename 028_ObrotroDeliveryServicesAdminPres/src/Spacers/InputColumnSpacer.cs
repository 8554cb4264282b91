using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Spacers
{
    /// <summary>
    /// A spacer class for a column that contains an input. This is necessary in order to support the HALFSPACING row.
    /// </summary>
    public class InputColumnSpacer : ColumnDefinition
    {
        /// <summary>
        /// Overriding the default style key lets a style keyed on this type apply to these columns
        /// instead of the base ColumnDefinition style.
        /// </summary>
        static InputColumnSpacer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputColumnSpacer),
                new FrameworkPropertyMetadata(typeof(InputColumnSpacer)));
        }
    }
}
