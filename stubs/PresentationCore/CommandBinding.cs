// Stand-in for WPF's CommandBinding (PresentationCore) where WPF is absent, so the types that keep
// command bindings load.
namespace System.Windows.Input
{
    public class CommandBinding
    {
    }
}
