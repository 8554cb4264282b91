/*
 * Provides a shadow Figure whose layout properties are copied one way onto an inner
 * System.Windows.Documents.Figure. Each property reuses the WPF Figure's dependency property
 * through AddOwner. Its metadata copies the WPF default and adds a change callback that writes the
 * shadow's current value onto InnerElement. Setting a value here, whether from code, XAML or a
 * binding, therefore updates the inner figure.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent
{
    /// <summary>
    /// Named container element that can be absolutely positioned
    /// within flow content. Figure is a shadow of System.Windows.Documents.Figure.
    /// </summary>
    public class Figure : AnchoredBlock
    {
        /// <summary>
        /// Each public constructor builds a WPF Figure, optionally holding the child's inner block
        /// or placed at insertionPosition. It then hands that figure to the internal constructor.
        /// </summary>
        public Figure()
            : this(new System.Windows.Documents.Figure())
        { }

        public Figure(Block childBlock)
            : this(new System.Windows.Documents.Figure(childBlock.InnerBlockElement))
        { }

        public Figure(Block childBlock, TextPointer insertionPosition)
            : this(new System.Windows.Documents.Figure(childBlock.InnerBlockElement, insertionPosition))
        { }

        /// <summary>
        /// DynamicContentInstanceCreator also uses this constructor to wrap a WPF Figure that
        /// already exists.
        /// </summary>
        internal Figure(System.Windows.Documents.Figure figure)
            : base(figure)
        { }

        /// <summary>
        /// Internal, so other shadow code can reach the WPF Figure; every change callback below
        /// writes through it.
        /// </summary>
        internal System.Windows.Documents.Figure InnerElement
        {
            get
            {
                return InnerTextElement as System.Windows.Documents.Figure;
            }
        }

        /// <summary>
        /// Gets or sets the CanDelayPlacement property.
        /// </summary>
        public bool CanDelayPlacement
        {
            // Until a value is set here, GetValue returns the WPF default copied into the
            // metadata.
            get { return (bool)GetValue(CanDelayPlacementProperty); }
            set { SetValue(CanDelayPlacementProperty, value); }
        }

        /// <summary>
        /// The default is copied from the WPF property, so an unset shadow value matches the inner
        /// figure's default. AffectsParentMeasure makes a change re-measure the parent.
        /// </summary>
        public static readonly DependencyProperty CanDelayPlacementProperty =
            System.Windows.Documents.Figure.CanDelayPlacementProperty.AddOwner(typeof(Figure),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Figure.CanDelayPlacementProperty.DefaultMetadata.DefaultValue,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnCanDelayPlacementChanged));

        /// <summary>
        /// Reads the property back instead of using args.NewValue; inside the callback both give
        /// the new effective value.
        /// </summary>
        private static void OnCanDelayPlacementChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Figure f = (Figure)o;
            f.InnerElement.CanDelayPlacement = f.CanDelayPlacement;
        }

        /// <summary>
        /// Height of the Figure.
        /// </summary>
        public FigureLength Height
        {
            get { return (FigureLength)GetValue(Figure.HeightProperty); }
            set { SetValue(Figure.HeightProperty, value); }
        }

        /// <summary>
        /// Height and Width use AffectsMeasure, so a change re-measures the figure itself. The
        /// anchor, offset and wrap properties use AffectsParentMeasure instead.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            System.Windows.Documents.Figure.HeightProperty.AddOwner(typeof(Figure),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Figure.HeightProperty.DefaultMetadata.DefaultValue,
                    FrameworkPropertyMetadataOptions.AffectsMeasure, OnHeightChanged));

        /// <summary>
        /// Example: setting Height to new FigureLength(2, FigureUnitType.Column) on the shadow puts
        /// that same value on the inner Figure's Height.
        /// </summary>
        private static void OnHeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Figure f = (Figure)o;
            f.InnerElement.Height = f.Height;
        }

        /// <summary>
        /// Gets or sets the HorizontalAnchor property.
        /// </summary>
        public FigureHorizontalAnchor HorizontalAnchor
        {
            get { return (FigureHorizontalAnchor)GetValue(HorizontalAnchorProperty); }
            set { SetValue(HorizontalAnchorProperty, value); }
        }

        /// <summary>
        /// Both objects use the same FigureHorizontalAnchor enum, so the value is copied with no
        /// conversion.
        /// </summary>
        public static readonly DependencyProperty HorizontalAnchorProperty =
            System.Windows.Documents.Figure.HorizontalAnchorProperty.AddOwner(typeof(Figure),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Figure.HorizontalAnchorProperty.DefaultMetadata.DefaultValue,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnHorizontalAnchorChanged));

        private static void OnHorizontalAnchorChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Figure f = (Figure)o;
            f.InnerElement.HorizontalAnchor = f.HorizontalAnchor;
        }

        /// <summary>
        /// Gets or sets the HorizontalOffset property. 
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// LengthConverter lets XAML give the offset with units; for example, "1in" becomes 96
        /// device-independent pixels before it reaches this property.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            System.Windows.Documents.Figure.HorizontalOffsetProperty.AddOwner(typeof(Figure),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Figure.HorizontalOffsetProperty.DefaultMetadata.DefaultValue,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnHorizontalOffsetChanged));

        /// <summary>
        /// Copied as a plain double, with any units already resolved by the converter.
        /// </summary>
        private static void OnHorizontalOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Figure f = (Figure)o;
            f.InnerElement.HorizontalOffset = f.HorizontalOffset;
        }

        /// <summary>
        /// Gets or sets the VerticalAnchor property.
        /// </summary>
        public FigureVerticalAnchor VerticalAnchor
        {
            get { return (FigureVerticalAnchor)GetValue(VerticalAnchorProperty); }
            set { SetValue(VerticalAnchorProperty, value); }
        }

        /// <summary>
        /// Follows the same pattern as HorizontalAnchor. The vertical anchor and VerticalOffset
        /// together give the inner figure its vertical placement.
        /// </summary>
        public static readonly DependencyProperty VerticalAnchorProperty =
            System.Windows.Documents.Figure.VerticalAnchorProperty.AddOwner(typeof(Figure),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Figure.VerticalAnchorProperty.DefaultMetadata.DefaultValue,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnVerticalAnchorChanged));

        /// <summary>
        /// Runs when VerticalAnchor changes on this shadow and writes only to the inner Figure.
        /// </summary>
        private static void OnVerticalAnchorChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Figure f = (Figure)o;
            f.InnerElement.VerticalAnchor = f.VerticalAnchor;
        }

        /// <summary>
        /// Gets or sets the VerticalOffset property.
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Like HorizontalOffset, this takes unit strings from XAML through LengthConverter.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            System.Windows.Documents.Figure.VerticalOffsetProperty.AddOwner(typeof(Figure),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Figure.VerticalOffsetProperty.DefaultMetadata.DefaultValue,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnVerticalOffsetChanged));

        private static void OnVerticalOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Figure f = (Figure)o;
            f.InnerElement.VerticalOffset = f.VerticalOffset;
        }

        /// <summary>
        /// Gets or sets the Width property.
        /// </summary>
        public FigureLength Width
        {
            get { return (FigureLength)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public static readonly DependencyProperty WidthProperty =
            System.Windows.Documents.Figure.WidthProperty.AddOwner(typeof(Figure),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Figure.WidthProperty.DefaultMetadata.DefaultValue,
                    FrameworkPropertyMetadataOptions.AffectsMeasure, OnWidthChanged));

        /// <summary>
        /// Example: setting Width to new FigureLength(0.5, FigureUnitType.Page) makes the inner
        /// Figure half a page wide.
        /// </summary>
        private static void OnWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Figure f = (Figure)o;
            f.InnerElement.Width = f.Width;
        }

        /// <summary>
        /// Gets or sets the WrapDirection property.
        /// </summary>
        public WrapDirection WrapDirection
        {
            get { return (WrapDirection)GetValue(WrapDirectionProperty); }
            set { SetValue(WrapDirectionProperty, value); }
        }

        /// <summary>
        /// WrapDirection is the WPF enum shared by both objects and is copied as is. It controls
        /// which sides of the figure text may wrap around.
        /// </summary>
        public static readonly DependencyProperty WrapDirectionProperty =
            System.Windows.Documents.Figure.WrapDirectionProperty.AddOwner(typeof(Figure),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Figure.WrapDirectionProperty.DefaultMetadata.DefaultValue,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnWrapDirectionChanged));

        private static void OnWrapDirectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Figure f = (Figure)o;
            f.InnerElement.WrapDirection = f.WrapDirection;
        }
    }
}
