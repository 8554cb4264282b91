// Stand-in for WPF's IStyleConnector (PresentationFramework), which compiled XAML with styled event handlers
// implements, so such a view's type loads where WPF is absent.
namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}
