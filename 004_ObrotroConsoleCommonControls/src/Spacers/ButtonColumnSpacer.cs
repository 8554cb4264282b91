/*
 * Grid column definition that carries a SpacerType, Standard by default, for styles to read. It
 * sets no width itself, so any size per SpacerType has to come from a default style keyed by this
 * type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Obrotro.Console.CommonControls.Spacers
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class ButtonColumnSpacer : ColumnDefinition
    {
        public ButtonColumnSpacer()
            : base()
        {
        }

        static ButtonColumnSpacer()
        {
            ButtonColumnSpacer.SpacerTypeProperty = DependencyProperty.Register("SpacerType", typeof(ButtonSpacerType), typeof(ButtonColumnSpacer), new UIPropertyMetadata(ButtonSpacerType.Standard));
            // Without this override the default style lookup uses ColumnDefinition's key, so a
            // style targeting ButtonColumnSpacer would not apply automatically.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonColumnSpacer), new FrameworkPropertyMetadata(typeof(ButtonColumnSpacer)));
        }

        #region Properties
        /// <summary>
        /// Identifies the SpacerType dependency property.
        /// </summary>
        public static readonly DependencyProperty SpacerTypeProperty;
        /// <summary>
        /// Gets/sets the spacer type.  Determines the size of the column that is generated.
        /// </summary>
        public ButtonSpacerType SpacerType
        {
            get { return (ButtonSpacerType)GetValue(SpacerTypeProperty); }
            set { SetValue(SpacerTypeProperty, value); }
        }
        #endregion
    }
}
