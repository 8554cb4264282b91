using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// ScrollBarButtonChrome class to override the buttons on the scrollbar.
    /// </summary>
    public class ScrollBarButtonChrome : ButtonChromeBase
    {
        /// <summary>
        /// DirectionProperty
        /// </summary>
        public static readonly DependencyProperty DirectionProperty;

        /// <summary>
        /// VisualStyleProperty
        /// </summary>
        public static readonly DependencyProperty VisualStyleProperty;

        /// <summary>
        /// Default static constructor registers dependency properties.
        /// </summary>
        static ScrollBarButtonChrome()
        {
            // The name "Direction" must match the wrapper property, because XAML and bindings find
            // the property by this string. The default is Left, so an arrow button that points any
            // other way needs Direction set.
            DirectionProperty = DependencyProperty.Register("Direction", typeof(ArrowDirection), typeof(ScrollBarButtonChrome), new UIPropertyMetadata(ArrowDirection.Left));
            VisualStyleProperty = DependencyProperty.Register("VisualStyle", typeof(VisualStyle), typeof(ScrollBarButtonChrome), new UIPropertyMetadata(VisualStyle.Light));
            // Makes the theme look up a style keyed by this type instead of the base class's
            // style, so a theme must supply one for this chrome.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollBarButtonChrome), new FrameworkPropertyMetadata(typeof(ScrollBarButtonChrome)));
        }

        /// <summary>
        /// Gets or sets the Direction property.
        /// </summary>
        public ArrowDirection Direction
        {
            get { return (ArrowDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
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
