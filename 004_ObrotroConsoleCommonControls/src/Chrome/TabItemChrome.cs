namespace Obrotro.Console.CommonControls.Chrome
{
    using System.Windows;
    using System;

    /// <summary>
    /// TabItemChrome class to override the TabItem.
    /// </summary>
    public class TabItemChrome : ButtonChromeBase
    {
        /// <summary>
        /// RenderBorderProperty
        /// </summary>
        public static readonly DependencyProperty RenderBorderProperty;

        /// <summary>
        /// RenderSplitterProperty
        /// </summary>
        public static readonly DependencyProperty RenderSplitterProperty;

        /// <summary>
        /// Default static constructor registers dependency properties.
        /// </summary>
        static TabItemChrome()
        {
            // Border on and splitter off by default. This RenderBorder is registered on
            // TabItemChrome, so it is a separate property from
            // TabControlContainerChrome.RenderBorder, and setting one leaves the other unchanged.
            RenderBorderProperty = DependencyProperty.Register("RenderBorder", typeof(bool), typeof(TabItemChrome), new UIPropertyMetadata(true));
            RenderSplitterProperty = DependencyProperty.Register("RenderSplitter", typeof(bool), typeof(TabItemChrome), new UIPropertyMetadata(false));
            // The theme needs a style keyed by TabItemChrome.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabItemChrome), new FrameworkPropertyMetadata(typeof(TabItemChrome)));
        }

        /// <summary>
        /// Gets or sets the RenderBorder property.
        /// </summary>
        public bool RenderBorder
        {
            get { return (bool)GetValue(RenderBorderProperty); }
            set { SetValue(RenderBorderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the RenderSplitter property.
        /// </summary>
        public bool RenderSplitter
        {
            get { return (bool)GetValue(RenderSplitterProperty); }
            set { SetValue(RenderSplitterProperty, value); }
        }
    }
}
