/*
 * Declares four attached properties (cell margins, text alignment, text trimming and text
 * wrapping) that can be set on any DependencyObject, each with a static getter and setter that
 * wrap GetValue and SetValue. None of them registers a change callback, so setting one does
 * nothing here beyond storing the value for other code to read.
 */
namespace Obrotro.Console.CommonControls.ListControls
{
    using System.Windows;
    using System.Windows.Controls;

    public static class GridViewExtensions
    {
        #region Cell Margins

        /// <summary>
        /// A Thickness with NaN on all four sides, used as the CellMargins default; NullThickness
        /// returns this same instance so other code can compare against it.
        /// </summary>
        private static readonly Thickness _nullThickness = new Thickness(double.NaN);

        /// <summary>
        /// Because the default is _nullThickness, GetCellMargins on an object that was never given
        /// a margin returns NaN on every side rather than zero.
        /// </summary>
        public static readonly DependencyProperty CellMarginsProperty =
            DependencyProperty.RegisterAttached(
                "CellMargins",
                typeof(Thickness),
                typeof(GridViewExtensions),
                new UIPropertyMetadata(_nullThickness));

        public static Thickness GetCellMargins(DependencyObject obj)
        {
            // The cast unboxes the stored value; with no value set on obj, the registered default
            // comes back.
            return (Thickness)obj.GetValue(CellMarginsProperty);
        }

        public static void SetCellMargins(DependencyObject obj, Thickness value)
        {
            obj.SetValue(CellMarginsProperty, value);
        }

        public static Thickness NullThickness
        {
            get { return _nullThickness; }
        }
        #endregion

        #region Text Alignment

        /// <summary>
        /// Reading this on an object with no value set gives TextAlignment.Left.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.RegisterAttached(
                "TextAlignment",
                typeof(TextAlignment),
                typeof(GridViewExtensions),
                new UIPropertyMetadata(TextAlignment.Left));

        public static TextAlignment GetTextAlignment(DependencyObject obj)
        {
            return (TextAlignment)obj.GetValue(TextAlignmentProperty);
        }

        public static void SetTextAlignment(DependencyObject obj, TextAlignment value)
        {
            obj.SetValue(TextAlignmentProperty, value);
        }

        #endregion

        #region Text Trimming

        /// <summary>
        /// The default read back is CharacterEllipsis rather than TextTrimming.None, so an unset
        /// object reports ellipsis trimming.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty =
            DependencyProperty.RegisterAttached(
                "TextTrimming",
                typeof(TextTrimming),
                typeof(GridViewExtensions),
                new UIPropertyMetadata(TextTrimming.CharacterEllipsis));

        public static TextTrimming GetTextTrimming(DependencyObject obj)
        {
            return (TextTrimming)obj.GetValue(TextTrimmingProperty);
        }

        public static void SetTextTrimming(DependencyObject obj, TextTrimming value)
        {
            obj.SetValue(TextTrimmingProperty, value);
        }

        #endregion

        #region Text Wrapping

        /// <summary>
        /// Reading this on an object with no value set gives NoWrap.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.RegisterAttached(
                "TextWrapping",
                typeof(TextWrapping),
                typeof(GridViewExtensions),
                new UIPropertyMetadata(TextWrapping.NoWrap));

        public static TextWrapping GetTextWrapping(DependencyObject obj)
        {
            return (TextWrapping)obj.GetValue(TextWrappingProperty);
        }

        public static void SetTextWrapping(DependencyObject obj, TextWrapping value)
        {
            obj.SetValue(TextWrappingProperty, value);
        }

        #endregion

    }
}
