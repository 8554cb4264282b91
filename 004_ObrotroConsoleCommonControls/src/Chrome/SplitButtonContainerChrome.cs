using System.Windows.Controls;
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    using System;

    /// <summary>
    /// SplitButtonContainerChrome class to override the SplitButton Container.
    /// </summary>
    public class SplitButtonContainerChrome : ButtonChromeBase
    {
        /// <summary>
        /// CornerRadiusProperty
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty;

        /// <summary>
        /// ColorSchemeProperty
        /// </summary>
        public static readonly DependencyProperty ColorSchemeProperty;

        /// <summary>
        /// Default static constructor registers dependency properties.
        /// </summary>
        static SplitButtonContainerChrome()
        {
            // The default is a uniform radius of 3, the same as CornerRadius(3, 3, 3, 3) on all
            // four corners.
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(SplitButtonContainerChrome), new UIPropertyMetadata(new CornerRadius(3)));
            // Blue is the default. No validation callback is given, so a cast integer outside the
            // ColorScheme members is stored as it is.
            ColorSchemeProperty = DependencyProperty.Register("ColorScheme", typeof(ColorScheme), typeof(SplitButtonContainerChrome), new UIPropertyMetadata(ColorScheme.Blue));
            // The theme needs a style keyed by this type, otherwise the base class style lookup is
            // not used for it.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButtonContainerChrome), new FrameworkPropertyMetadata(typeof(SplitButtonContainerChrome)));
        }

        /// <summary>
        /// Gets or sets the CornerRadius property.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ColorScheme property.
        /// </summary>
        public ColorScheme ColorScheme
        {
            get { return (ColorScheme)GetValue(ColorSchemeProperty); }
            set { SetValue(ColorSchemeProperty, value); }
        }
    }
}
