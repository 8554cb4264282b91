/*
 * Provides a shadow Floater that keeps a WPF Floater as its inner element and copies
 * HorizontalAlignment and Width onto it through dependency-property change callbacks. Both
 * properties are registered with AddOwner and take their defaults from the WPF Floater's metadata.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;
using Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent
{
    /// <summary>
    /// Container element that can be positioned relative to the paragraph that hosts it in flow content.
    /// This class is a shadow and does not inherit from the underlying System.Windows.Documents floater. 
    /// </summary>
    public class Floater : AnchoredBlock
    {
        public Floater()
            : this(new System.Windows.Documents.Floater())
        { }

        public Floater(Block childBlock)
            : this(new System.Windows.Documents.Floater(childBlock.InnerBlockElement))
        { }

        /// <summary>
        /// This overload calls the base constructor directly instead of the internal one. The
        /// outcome is the same, because the internal constructor only forwards to base.
        /// </summary>
        public Floater(Block childBlock, TextPointer insertionPosition)
            : base(new System.Windows.Documents.Floater(childBlock.InnerBlockElement, insertionPosition))
        { }

        internal Floater(System.Windows.Documents.Floater floater)
            : base(floater)
        { }

        internal System.Windows.Documents.Floater InnerElement
        {
            get
            {
                return InnerTextElement as System.Windows.Documents.Floater;
            }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); }
            set { SetValue(HorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// The property identity comes from FrameworkElement, while the default comes from the WPF
        /// Floater's registration. An unset shadow alignment therefore matches the inner floater's
        /// default.
        /// </summary>
        public static readonly DependencyProperty HorizontalAlignmentProperty =
            FrameworkElement.HorizontalAlignmentProperty.AddOwner(
                typeof(Floater), new FrameworkPropertyMetadata(
                    System.Windows.Documents.Floater.HorizontalAlignmentProperty.DefaultMetadata.DefaultValue,
                    FrameworkPropertyMetadataOptions.AffectsMeasure, OnHorizontalAlignmentChanged));

        /// <summary>
        /// A change re-measures the floater and is written to the inner element; for example,
        /// HorizontalAlignment.Right set here becomes the inner floater's alignment.
        /// </summary>
        private static void OnHorizontalAlignmentChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Floater f = (Floater)o;
            f.InnerElement.HorizontalAlignment = f.HorizontalAlignment;
        }

        [TypeConverter(typeof(LengthConverter))]
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Width is a double, so XAML text goes through LengthConverter first; for example, "2cm"
        /// arrives as about 75.6 device-independent pixels.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            System.Windows.Documents.Floater.WidthProperty.AddOwner(
                typeof(Floater), new FrameworkPropertyMetadata(
                    System.Windows.Documents.Floater.WidthProperty.DefaultMetadata.DefaultValue,
                    FrameworkPropertyMetadataOptions.AffectsMeasure, OnWidthChanged));

        private static void OnWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Floater f = (Floater)o;
            f.InnerElement.Width = f.Width;
        }
    }
}
