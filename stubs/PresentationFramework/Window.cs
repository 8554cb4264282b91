// Stand-in for WPF's Window (PresentationFramework) where WPF is absent: the base class of the
// project's dialogs, so their types load. Dialogs are not shown there.
namespace System.Windows
{
    public class Window
    {
    }
}
