using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Spacers
{
    /// <summary>
    /// A row spacer for subsections that can contain a Styles.Subsection_SeparatorLine. See more details there.
    /// </summary>
    public class SubsectionRowSpacer : RowDefinition
    {
        /// <summary>
        /// Overriding the default style key lets a style keyed on this type apply to these rows
        /// instead of the base RowDefinition style.
        /// </summary>
        static SubsectionRowSpacer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SubsectionRowSpacer),
                new FrameworkPropertyMetadata(typeof(SubsectionRowSpacer)));
        }
    }
}
