// Stand-in for WPF's DragEventHandler (PresentationCore) where WPF is absent, so the types that keep such a
// handler load. The event data type is not stood in for: no such event is raised there.
namespace System.Windows
{
    public delegate void DragEventHandler(object sender, EventArgs e);
}
