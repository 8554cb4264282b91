namespace Obrotro.Console.CommonControls.Spacers
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Defines a spacer column.
    /// </summary>
    public class ObrotroColumnSpacer : ColumnDefinition
    {        
        /// <summary>
        /// Initializes a new instance of the <see cref="ObrotroColumnSpacer"/> class.
        /// </summary>
        public ObrotroColumnSpacer()
            : base()
        {
        }

        /// <summary>
        /// Registration happens here, before first use of the type, so the readonly fields below
        /// are set before any instance exists.
        /// </summary>
        static ObrotroColumnSpacer()
        {
            // Standard is the default, so an unset spacer still gets the standard width from the
            // keyed style.
            ObrotroColumnSpacer.SpacerTypeProperty = DependencyProperty.Register("SpacerType", typeof(ColumnSpacerType), typeof(ObrotroColumnSpacer), new UIPropertyMetadata(ColumnSpacerType.IndentStandard));
            // Columns start visible; style triggers can use false to collapse the column.
            ObrotroColumnSpacer.IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(ObrotroColumnSpacer), new UIPropertyMetadata(true));            

            // Redirects the default style lookup to this type so its theme style, not the plain
            // ColumnDefinition one, sizes the column.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObrotroColumnSpacer), new FrameworkPropertyMetadata(typeof(ObrotroColumnSpacer)));
        }

        #region Properties
        /// <summary>
        /// Identifies the SpacerType dependency property.
        /// </summary>
        public static readonly DependencyProperty SpacerTypeProperty;
        /// <summary>
        /// Gets/sets the spacer type.  Determines the size of the column that is generated.
        /// </summary>
        public ColumnSpacerType SpacerType
        {
            // Reads through the dependency property, so values set by styles or bindings are seen
            // here, not only those set through the setter.
            get { return (ColumnSpacerType)GetValue(SpacerTypeProperty); }
            set { SetValue(SpacerTypeProperty, value); }
        }

        /// <summary>
        /// Identifies the IsVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty;
        /// <summary>
        /// Gets/sets the spacer visibility.  Determines whether the column that is generated is visible.
        /// </summary>
        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }
        #endregion
    }
}
