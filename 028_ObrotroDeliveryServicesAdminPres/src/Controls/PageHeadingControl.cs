using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// Represents a page heading control.
    /// </summary>
    public class PageHeadingControl : Control
    {
        #region Fields

        /// <summary>
        /// Contains the PageTitle dependency property
        /// </summary>
        public static readonly DependencyProperty PageTitleProperty = DependencyProperty.Register(
            "PageTitle",
            typeof(string),
            typeof(PageHeadingControl),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Contains the SupplementalText dependency property
        /// </summary>
        public static readonly DependencyProperty SupplementalTextProperty = DependencyProperty.Register(
            "SupplementalText",
            typeof(string),
            typeof(PageHeadingControl),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Contains the SupportLinkText dependency property
        /// </summary>
        public static readonly DependencyProperty SupportLinkTextProperty = DependencyProperty.Register(
            "SupportLinkText",
            typeof(string),
            typeof(PageHeadingControl),
            new UIPropertyMetadata(null));
        
        /// <summary>
        /// Contains the SupportLinkCommand dependency property
        /// </summary>
        public static readonly DependencyProperty SupportLinkCommandProperty = DependencyProperty.Register(
            "SupportLinkCommand",
            typeof(ICommand),
            typeof(PageHeadingControl),
            new UIPropertyMetadata(null));

        /// <summary>
        /// A plain Control draws nothing of its own. This control only appears if the theme holds a
        /// style keyed to this type that supplies a template.
        /// </summary>
        static PageHeadingControl(){
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PageHeadingControl), new FrameworkPropertyMetadata(typeof(PageHeadingControl)));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the string PageTitle property.
        /// </summary>
        /// <value>The PageTitle.</value>
        public string PageTitle
        {
            get
            {
                // Null by default. The template decides how a missing title is shown.
                return (string)GetValue(PageTitleProperty);
            }
            set
            {
                // Bindings and XAML call SetValue directly, so logic added to these setters would
                // be skipped.
                SetValue(PageTitleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the string SupplementalText property.
        /// </summary>
        /// <value>The SupplementalText.</value>
        public string SupplementalText
        {
            get
            {
                return (string)GetValue(SupplementalTextProperty);
            }
            set
            {
                SetValue(SupplementalTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the string SupportLinkText property.
        /// </summary>
        /// <value>The SupportLinkText.</value>
        public string SupportLinkText
        {
            get
            {
                // The link text and its command are separate properties. Setting the text does not
                // wire up a command.
                return (string)GetValue(SupportLinkTextProperty);
            }
            set
            {
                SetValue(SupportLinkTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the SupportLinkCommand property.
        /// </summary>
        /// <value>The SupportLinkCommand.</value>
        public ICommand SupportLinkCommand
        {
            get
            {
                // Null by default. The control only holds the command and never executes it
                // itself; whatever the template binds to it does.
                return (ICommand)GetValue(SupportLinkCommandProperty);
            }
            set
            {
                SetValue(SupportLinkCommandProperty, value);
            }
        }

        #endregion
    }
}
