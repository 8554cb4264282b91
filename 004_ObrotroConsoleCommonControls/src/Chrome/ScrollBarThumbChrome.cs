using System.Windows.Controls;
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    using System;

    /// <summary>
    /// ScrollBarThumbChrome class to override the scrollbar thumb.
    /// </summary>
    public class ScrollBarThumbChrome : ButtonChromeBase
    {
        /// <summary>
        /// OrientationProperty
        /// </summary>
        public static readonly DependencyProperty OrientationProperty;

        /// <summary>
        /// VisualStyleProperty
        /// </summary>
        public static readonly DependencyProperty VisualStyleProperty;

        /// <summary>
        /// Default static constructor registering dependency properties.
        /// </summary>
        static ScrollBarThumbChrome()
        {
            // The default is Vertical, so a thumb on a horizontal bar keeps the vertical value
            // unless Orientation is set explicitly.
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ScrollBarThumbChrome), new UIPropertyMetadata(Orientation.Vertical));
            // The same name is also registered on other chrome types. That is allowed because a
            // registered name only has to be unique per owner type.
            VisualStyleProperty = DependencyProperty.Register("VisualStyle", typeof(VisualStyle), typeof(ScrollBarThumbChrome), new UIPropertyMetadata(VisualStyle.Light));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollBarThumbChrome), new FrameworkPropertyMetadata(typeof(ScrollBarThumbChrome)));
        }

        /// <summary>
        /// Gets or sets the Orientation property.
        /// </summary>
        public Orientation Orientation
        {
            // XAML and bindings call GetValue/SetValue directly, so checks added to this wrapper
            // would not run for them.
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the VisualStyle property.
        /// </summary>
        public VisualStyle VisualStyle
        {
            get { return (VisualStyle)GetValue(VisualStyleProperty); }
            set { SetValue(VisualStyleProperty, value); }
        }
    }
}
