// Stand-in for System.Xaml's IComponentConnector: the interface that the compiled XAML of a view
// implements, so the view's type loads where WPF is absent. Nothing here draws or connects.
namespace System.Windows.Markup
{
    public interface IComponentConnector
    {
        void Connect(int connectionId, object target);

        void InitializeComponent();
    }
}
