// Stand-in for WPF's Separator (PresentationFramework) where WPF is absent: the line between a list's
// items that the console's view models put in their lists, so that those view models load. Nothing is
// shown.
namespace System.Windows.Controls
{
    public class Separator : FrameworkElement
    {
    }
}
