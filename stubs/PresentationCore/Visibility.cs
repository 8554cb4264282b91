// Stand-in for WPF's Visibility (PresentationCore) where WPF is absent: view models hold it, so their
// types load. The values are WPF's.
namespace System.Windows
{
    public enum Visibility : byte
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2
    }
}
