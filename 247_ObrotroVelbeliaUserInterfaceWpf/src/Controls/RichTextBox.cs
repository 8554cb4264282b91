/*
 * RichTextBox subclass that adds a bindable Document dependency property. When the property
 * receives a new FlowDocument, the callback assigns it to the base control's Document, so a view
 * model can supply the text through data binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Obrotro.Velbelia.UserInterface.Wpf.Controls
{
    public class RichTextBox : System.Windows.Controls.RichTextBox
    {
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register("Document", typeof(FlowDocument), typeof(RichTextBox), new PropertyMetadata(new PropertyChangedCallback(DocumentChanged)));

        public static FlowDocument GetDocument(DependencyObject target)
        {
            return (FlowDocument)target.GetValue(DocumentProperty);
        }

        public static void SetDocument(DependencyObject target, FlowDocument value)
        {
            target.SetValue(DocumentProperty, value);
        }

        private static void DocumentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Controls.RichTextBox richTextBox = obj as System.Windows.Controls.RichTextBox;
            // A null value is ignored, so clearing the binding keeps the document already shown.
            if (e.NewValue != null)
                richTextBox.Document = (FlowDocument)e.NewValue;
        }
    }
}
