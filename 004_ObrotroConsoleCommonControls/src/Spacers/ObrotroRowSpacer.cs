using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Spacers
{
    /// <summary>
    /// Row spacer whose height and visibility are meant to come from a style keyed to this type.
    /// </summary>
    public class ObrotroRowSpacer : RowDefinition
    {
        public ObrotroRowSpacer() : base()
        {
        }

        #region Properties
        /// <summary>
        /// Identifies the RowType dependency property.
        /// </summary>
        public static readonly DependencyProperty RowTypeProperty;
        /// <summary>
        /// Gets/sets the spacer type.  Determines the size of the row that is generated.
        /// </summary>
        public RowSpacerType SpacerType
        {
            // The CLR name SpacerType and the registered name "SpacerType" must match for XAML
            // bindings, even though the field is RowTypeProperty.
            get { return (RowSpacerType)GetValue(RowTypeProperty); }
            set { SetValue(RowTypeProperty, value); }
        }

        /// <summary>
        /// Identifies the IsVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty;
        /// <summary>
        /// Gets/sets the spacer visibility.  Determines whether the row that is generated is visible.
        /// </summary>
        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }
        #endregion

        static ObrotroRowSpacer()
        {
            // Default is the enum's zero value rather than a named member, so whatever
            // RowSpacerType declares first applies when unset.
            ObrotroRowSpacer.RowTypeProperty = DependencyProperty.Register(
                "SpacerType",
                typeof(RowSpacerType),
                typeof(ObrotroRowSpacer), new UIPropertyMetadata(default(RowSpacerType)));


            // Rows start visible; a style can react to false to collapse the row.
            ObrotroRowSpacer.IsVisibleProperty = DependencyProperty.Register(
                "IsVisible",
                typeof(bool),
                typeof(ObrotroRowSpacer), new UIPropertyMetadata(true));

            // Lets a theme style keyed by ObrotroRowSpacer supply the height for each SpacerType
            // and IsVisible.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ObrotroRowSpacer),
                new FrameworkPropertyMetadata(typeof(ObrotroRowSpacer)));
        }
    }
}
