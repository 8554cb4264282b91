// Stand-in for WPF's ContentControl (PresentationFramework) where WPF is absent: the base class of
// the project's content controls, so their types load. Nothing is shown.
namespace System.Windows.Controls
{
    public class ContentControl : FrameworkElement
    {
    }
}
