using System.Windows.Controls;
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    using System;

    /// <summary>
    /// ScrollBarTrackChrome class to override the scrollbar track.
    /// </summary>
    public class ScrollBarTrackChrome : ContentControl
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
        /// Default static constructor registers dependency properties.
        /// </summary>
        static ScrollBarTrackChrome()
        {
            // This has the same Vertical default as the thumb. Track and thumb are separate
            // objects, so each needs its own Orientation set for them to match.
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ScrollBarTrackChrome), new UIPropertyMetadata(Orientation.Vertical));
            // UIPropertyMetadata carries no AffectsRender flag, so a change shows only where the
            // template binds to or triggers on VisualStyle.
            VisualStyleProperty = DependencyProperty.Register("VisualStyle", typeof(VisualStyle), typeof(ScrollBarTrackChrome), new UIPropertyMetadata(VisualStyle.Light));
            // Keyed by this type so the theme supplies a track style rather than the default
            // ContentControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollBarTrackChrome), new FrameworkPropertyMetadata(typeof(ScrollBarTrackChrome)));
        }

        /// <summary>
        /// Gets or sets the Orientation property.
        /// </summary>
        public Orientation Orientation
        {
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
