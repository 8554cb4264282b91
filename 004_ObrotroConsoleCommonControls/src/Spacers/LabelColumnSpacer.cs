/*
 * Grid column definition with a ReducedWidth flag, false by default. It computes no width itself,
 * so the label-or-one-third sizing described on ReducedWidth depends on a default style keyed by
 * this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Obrotro.Console.CommonControls.Spacers
{
    public class LabelColumnSpacer : ColumnDefinition
    {
        public LabelColumnSpacer()
            : base()
        {
        }
        #region Public Properties

        #region Properties
        /// <summary>
        /// Assigned in the static constructor below, which runs before any instance or static
        /// member is used, so it is never null when read.
        /// </summary>
        public static readonly DependencyProperty ReducedWidthProperty;
        /// <summary>
        /// Gets/sets whether the column should be the label width or 1/3 the parent grid width, if the label width is greater.
        /// </summary>
        public bool ReducedWidth
        {
            get { return (bool)GetValue(ReducedWidthProperty); }
            set { SetValue(ReducedWidthProperty, value); }
        }
        #endregion
        #endregion

        static LabelColumnSpacer()
        {
            LabelColumnSpacer.ReducedWidthProperty = DependencyProperty.Register("ReducedWidth",
                                                        typeof(bool),
                                                        typeof(LabelColumnSpacer), new UIPropertyMetadata(false));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(LabelColumnSpacer), new FrameworkPropertyMetadata(typeof(LabelColumnSpacer)));

        }
    }
}
