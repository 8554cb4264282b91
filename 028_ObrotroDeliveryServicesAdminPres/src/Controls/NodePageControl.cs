using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{   
    /// <summary>
    /// Represents a node page control.
    /// </summary>
    public class NodePageControl : HeaderedContentControl
    {
        #region Fields

        /// <summary>
        /// Contains the description text property
        /// </summary>
        public static readonly DependencyProperty DescriptionTextProperty = DependencyProperty.Register(
            "DescriptionText",
            typeof(string),
            typeof(NodePageControl),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Without this the control would use the HeaderedContentControl style and ignore any theme
        /// style keyed to NodePageControl.
        /// </summary>
        static NodePageControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NodePageControl), new FrameworkPropertyMetadata(typeof(NodePageControl)));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the DescriptionText property.
        /// </summary>
        /// <value>The DescriptionText.</value>
        public string DescriptionText
        {
            get
            {
                return (string)GetValue(DescriptionTextProperty);
            }
            set
            {
                // Bindings and XAML set the dependency property directly and skip this wrapper, so
                // logic added here would not always run.
                SetValue(DescriptionTextProperty, value);
            }
        }

        #endregion
    }
}
