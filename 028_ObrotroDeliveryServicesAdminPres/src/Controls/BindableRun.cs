/*
 * Extends a text Run with a BoundText dependency property whose change callback copies each new
 * value into Text. This gives bindings a dependency-property target for the run's text.
 */
using System.Windows;
using System.Windows.Documents;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public class BindableRun : Run
    {
        public static readonly DependencyProperty BoundTextProperty = DependencyProperty.Register(
            "BoundText", typeof (string), typeof (BindableRun), new PropertyMetadata(OnBoundTextChanged));

        /// <summary>
        /// The callback is registered only for this type, so the sender is a BindableRun. A null
        /// new value is passed on to Text as it is.
        /// </summary>
        private static void OnBoundTextChanged(DependencyObject run, DependencyPropertyChangedEventArgs args)
        {
            ((BindableRun) run).Text = (string) args.NewValue;
        }

        public string BoundText
        {
            get { return (string) GetValue(BoundTextProperty); }
            set { SetValue(BoundTextProperty, value); }
        }
    }
}
