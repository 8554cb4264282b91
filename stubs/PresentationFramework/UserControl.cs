// Stand-in for WPF's UserControl (PresentationFramework) where WPF is absent: the base class of the
// project's views, so their types load. Views are not shown there.
namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement
    {
    }
}
