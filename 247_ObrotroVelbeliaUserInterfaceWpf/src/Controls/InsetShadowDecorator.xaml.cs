/*
 * User control whose TopEdgeMargin dependency property defaults to a right-hand inset as wide as a
 * vertical scroll bar, read from system parameters when the type is initialised.
 */
namespace Obrotro.Velbelia.UserInterface.Wpf.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for InsetShadowDecorator.xaml
    /// </summary>
    public partial class InsetShadowDecorator : UserControl
    {
        /// <summary>
        /// This field must stay above TopEdgeMarginProperty. Static fields initialise in textual
        /// order, so if it were moved below, the registration would read an all-zero Thickness as
        /// its default.
        /// </summary>
        private static readonly Thickness s_TopEdgeMarginDefault = new Thickness(0, 0, SystemParameters.VerticalScrollBarWidth, 0);

        public static readonly DependencyProperty TopEdgeMarginProperty =
            DependencyProperty.Register("TopEdgeMargin", typeof(Thickness), typeof(InsetShadowDecorator), new UIPropertyMetadata(TopEdgeMarginDefault));

        private static readonly Thickness s_TopEdgeMarginZero = new Thickness(0, 0, 0, 0);

        public InsetShadowDecorator()
        {
            this.InitializeComponent();
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
        }

        public Thickness TopEdgeMargin
        {
            get
            {
                return (Thickness)this.GetValue(TopEdgeMarginProperty);
            }
            set
            {
                this.SetValue(TopEdgeMarginProperty, value);
            }
        }

        public static Thickness TopEdgeMarginDefault
        {
            get
            {
                return s_TopEdgeMarginDefault;
            }
        }
    }
}
