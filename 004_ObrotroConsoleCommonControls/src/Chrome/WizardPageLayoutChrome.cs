namespace Obrotro.Console.CommonControls.Chrome
{
    using System.Windows;
    using System.Windows.Controls;
    using System;

    /// <summary>
    /// Defines the WizardPageLayoutChrome control.
    /// </summary>
    public class WizardPageLayoutChrome : Control
    {
        /// <summary>
        /// WizardHeaderProperty
        /// </summary>
        public static readonly DependencyProperty WizardHeaderProperty;

        /// <summary>
        /// WizardStepsProperty
        /// </summary>
        public static readonly DependencyProperty WizardStepsProperty;

        /// <summary>
        /// PageContentProperty
        /// </summary>
        public static readonly DependencyProperty PageContentProperty;

        /// <summary>
        /// ButtonsContentProperty
        /// </summary>
        public static readonly DependencyProperty ButtonsContentProperty;

        /// <summary>
        /// Default static constructor registers dependency properties.
        /// </summary>
        static WizardPageLayoutChrome()
        {
            // All four regions are typed as object with null defaults and no validation. Any
            // value, whether text, a data item or an element, can be assigned, and each region
            // starts empty until set.
            WizardHeaderProperty = DependencyProperty.Register("WizardHeader", typeof(object), typeof(WizardPageLayoutChrome), new UIPropertyMetadata(null));
            WizardStepsProperty = DependencyProperty.Register("WizardSteps", typeof(object), typeof(WizardPageLayoutChrome), new UIPropertyMetadata(null));
            PageContentProperty = DependencyProperty.Register("PageContent", typeof(object), typeof(WizardPageLayoutChrome), new UIPropertyMetadata(null));
            ButtonsContentProperty = DependencyProperty.Register("ButtonsContent", typeof(object), typeof(WizardPageLayoutChrome), new UIPropertyMetadata(null));            
            // A Control draws nothing without a template, so the theme must supply a style keyed
            // by this type for any of the four regions to appear.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WizardPageLayoutChrome), new FrameworkPropertyMetadata(typeof(WizardPageLayoutChrome)));
        }

        /// <summary>
        /// Gets or sets the WizardHeader property.
        /// </summary>
        public object WizardHeader
        {
            // Unlike the typed wrappers in the other chromes, these return the stored value
            // without a cast, so callers receive object and must cast it themselves.
            get { return GetValue(WizardHeaderProperty); }
            set { SetValue(WizardHeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the WizardSteps property.
        /// </summary>
        public object WizardSteps
        {
            get { return GetValue(WizardStepsProperty); }
            set { SetValue(WizardStepsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PageContent property.
        /// </summary>
        public object PageContent
        {
            get { return GetValue(PageContentProperty); }
            set { SetValue(PageContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ButtonsContent property.
        /// </summary>
        public object ButtonsContent
        {
            get { return GetValue(ButtonsContentProperty); }
            set { SetValue(ButtonsContentProperty, value); }
        }
    }
}
