/*
 * A headered content control with no members of its own; the static constructor sets its default
 * style key to its own type, so its look comes from a theme style keyed on this class.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// Represents a studio front page headered section.
    /// </summary>
    public class StudioFrontPageHeaderedSection : HeaderedContentControl
    {
        #region Constructors

        static StudioFrontPageHeaderedSection()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(StudioFrontPageHeaderedSection), new FrameworkPropertyMetadata(typeof(StudioFrontPageHeaderedSection)));
        }

        #endregion
    }
}
