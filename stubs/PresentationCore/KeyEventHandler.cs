// Stand-in for WPF's KeyEventHandler (PresentationCore) where WPF is absent, so the types that keep such a
// handler load. The event data type is not stood in for: no such event is raised there.
namespace System.Windows.Input
{
    public delegate void KeyEventHandler(object sender, EventArgs e);
}
