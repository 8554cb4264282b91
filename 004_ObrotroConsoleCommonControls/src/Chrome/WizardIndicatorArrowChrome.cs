namespace Obrotro.Console.CommonControls.Chrome
{
    using System.Windows;
    using System.Windows.Controls;
    using System;

    /// <summary>
    /// Defines the WizardIndicatorArrowChrome control.
    /// </summary>
    public class WizardIndicatorArrowChrome : Control
    {
        /// <summary>
        /// IsCurrentPageProperty
        /// </summary>
        public static readonly DependencyProperty IsCurrentPageProperty;

        /// <summary>
        /// IsCompletedPageProperty
        /// </summary>
        public static readonly DependencyProperty IsCompletedPageProperty;

        /// <summary>
        /// PageTitleProperty
        /// </summary>
        public static readonly DependencyProperty PageTitleProperty;

        /// <summary>
        /// Default static constructor registers dependency properties.
        /// </summary>
        static WizardIndicatorArrowChrome()
        {
            // Both page flags default to false and nothing ties them together. A page can be
            // current and completed at the same time, so the template decides which look wins.
            IsCurrentPageProperty = DependencyProperty.Register("IsCurrentPage", typeof(bool), typeof(WizardIndicatorArrowChrome), new UIPropertyMetadata(false));
            IsCompletedPageProperty = DependencyProperty.Register("IsCompletedPage", typeof(bool), typeof(WizardIndicatorArrowChrome), new UIPropertyMetadata(false));
            // The default is null rather than an empty string, so anything that reads PageTitle
            // must handle null.
            PageTitleProperty = DependencyProperty.Register("PageTitle", typeof(string), typeof(WizardIndicatorArrowChrome), new UIPropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WizardIndicatorArrowChrome), new FrameworkPropertyMetadata(typeof(WizardIndicatorArrowChrome)));
        }

        /// <summary>
        /// Initializes a new instance of the WizardIndicatorArrowChrome class.
        /// </summary>
        public WizardIndicatorArrowChrome()
        {
            // Set as a local value, which outranks style setters, so a theme cannot make the
            // indicator focusable. Keyboard focus, including Tab navigation, never lands on it.
            Focusable = false;
        }

        /// <summary>
        /// Gets or sets the IsCurrentPage property.
        /// </summary>
        public bool IsCurrentPage
        {
            get { return (bool)GetValue(IsCurrentPageProperty); }
            set { SetValue(IsCurrentPageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the IsCompletedPage property.
        /// </summary>
        public bool IsCompletedPage
        {
            get { return (bool)GetValue(IsCompletedPageProperty); }
            set { SetValue(IsCompletedPageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PageTitle property.
        /// </summary>
        public string PageTitle
        {
            get { return (string)GetValue(PageTitleProperty); }
            set { SetValue(PageTitleProperty, value); }
        }
    }
}
