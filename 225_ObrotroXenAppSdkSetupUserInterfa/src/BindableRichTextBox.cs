/*
 * Adds a bindable Document property to RichTextBox, since the built-in Document property cannot be
 * set through data binding. Each new non-null FlowDocument set through this property is copied
 * into the control's own Document.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Obrotro.XenApp.SdkSetup.UserInterface
{
    public class BindableRichTextBox : RichTextBox
    {
        public static FlowDocument GetDocument(DependencyObject target) {
            return (FlowDocument)target.GetValue(DocumentProperty);
        }
 
        public static void SetDocument(DependencyObject target, FlowDocument value) {
            target.SetValue(DocumentProperty, value);
        }
 
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(FlowDocument), typeof(BindableRichTextBox),new PropertyMetadata(new PropertyChangedCallback(DocumentChanged)));
 
        static void DocumentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            var richTextBox = obj as RichTextBox;
            // A null value is ignored, so the control keeps showing its previous document.
            if (e.NewValue != null) {
                richTextBox.Document = (FlowDocument)e.NewValue;
            }
        }
    }
}
