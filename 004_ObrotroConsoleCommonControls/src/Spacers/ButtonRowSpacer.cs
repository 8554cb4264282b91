/*
 * Row counterpart of ButtonColumnSpacer: a grid row definition holding a SpacerType, Standard by
 * default, with no height logic of its own. The row size per SpacerType therefore depends on a
 * default style keyed by this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Obrotro.Console.CommonControls.Spacers
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class ButtonRowSpacer : RowDefinition
    {
        public ButtonRowSpacer()
            : base()
        {
        }

        static ButtonRowSpacer()
        {
           // Registering "SpacerType" again is allowed because dependency property names only need
           // to be unique per owner type.
           ButtonRowSpacer.SpacerTypeProperty = DependencyProperty.Register("SpacerType", 
                                                       typeof(ButtonSpacerType), 
                                                       typeof(ButtonRowSpacer), new UIPropertyMetadata(ButtonSpacerType.Standard));
           DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonRowSpacer), 
                                          new FrameworkPropertyMetadata(typeof(ButtonRowSpacer)));
        }

        #region Properties
        /// <summary>
        /// Identifies the SpacerType dependency property.
        /// </summary>
        public static readonly DependencyProperty SpacerTypeProperty;
        /// <summary>
        /// Gets/sets the spacer type.  Determines the size of the row that is generated.
        /// </summary>
        public ButtonSpacerType SpacerType
        {
            // Bindings and styles set the value through the property system and bypass this
            // wrapper, so it must stay a plain GetValue/SetValue pass-through.
            get { return (ButtonSpacerType)GetValue(SpacerTypeProperty); }
            set { SetValue(SpacerTypeProperty, value); }
        }
	    #endregion
    }
}
