using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Spacers
{
    /// <summary>
    /// Column definition for indented sections; width and image come from a style keyed to this
    /// type, chosen by IndentType.
    /// </summary>
    public class IndentColumnSpacer : ColumnDefinition
    {
        public IndentColumnSpacer()
            : base()
        {
        }
        #region Public static properties

        /// <summary>
        /// Identifies the IndentType dependency property.
        /// </summary>
        public static readonly DependencyProperty IndentTypeProperty;
        #endregion

        static IndentColumnSpacer()
        {
            // StandardIndent is the default, so an indent column with no type set still gets the
            // standard indent.
            IndentColumnSpacer.IndentTypeProperty = DependencyProperty.Register("IndentType", typeof(IndentedSectionType), typeof(IndentColumnSpacer), new UIPropertyMetadata(IndentedSectionType.StandardIndent));
            // Required so the theme style keyed by IndentColumnSpacer applies instead of the base
            // ColumnDefinition style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IndentColumnSpacer), new FrameworkPropertyMetadata(typeof(IndentColumnSpacer)));
        }

        #region Public properties
        /// <summary>
        /// Gets/sets the indent type.  Determines the size and image of the indent that is generated.
        /// </summary>
        public IndentedSectionType IndentType
        {
            get { return (IndentedSectionType)GetValue(IndentTypeProperty); }
            set { SetValue(IndentTypeProperty, value); }
        }
        #endregion

    }
}
