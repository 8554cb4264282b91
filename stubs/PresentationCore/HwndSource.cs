// Stand-in for WPF's HwndSource (PresentationCore) where WPF is absent: the admin console's snap-in makes
// one before any view so that WPF has a main window; there is no window here.
namespace System.Windows.Interop
{
    public class HwndSource
    {
        public HwndSource(int classStyle, int style, int exStyle, int x, int y, string name, IntPtr parent)
        {
        }
    }
}
