using System.Windows.Controls;
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    using System;

    /// <summary>
    /// TabControlContainerChrome class to override the TabControl Container.
    /// </summary>
    public class TabControlContainerChrome : ContentControl
    {
        /// <summary>
        /// RenderDividerProperty
        /// </summary>
        public static readonly DependencyProperty RenderDividerProperty;

        /// <summary>
        /// RenderBorderProperty
        /// </summary>
        public static readonly DependencyProperty RenderBorderProperty;

        /// <summary>
        /// Default static constructor registers dependency properties.
        /// </summary>
        static TabControlContainerChrome()
        {
            // By default the divider is off and the border is on. The two flags are independent,
            // so both, either or neither can be set.
            RenderDividerProperty = DependencyProperty.Register("RenderDivider", typeof(bool), typeof(TabControlContainerChrome), new UIPropertyMetadata(false));
            RenderBorderProperty = DependencyProperty.Register("RenderBorder", typeof(bool), typeof(TabControlContainerChrome), new UIPropertyMetadata(true));
            // Keyed by this type so themes can style the container separately from ContentControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabControlContainerChrome), new FrameworkPropertyMetadata(typeof(TabControlContainerChrome)));
        }

        /// <summary>
        /// Gets or sets the RenderDivider property.
        /// </summary>
        public bool RenderDivider
        {
            // Bindings bypass this wrapper and use GetValue/SetValue, so it must stay a plain
            // pass-through.
            get { return (bool)GetValue(RenderDividerProperty); }
            set { SetValue(RenderDividerProperty, value); }
        }

        /// <summary>
        /// Gets or sets the RenderBorder property.
        /// </summary>
        public bool RenderBorder
        {
            get { return (bool)GetValue(RenderBorderProperty); }
            set { SetValue(RenderBorderProperty, value); }
        }
    }
}
