// Stand-in for WPF's UIElement (PresentationCore) where WPF is absent, so the types built on it load.
namespace System.Windows
{
    public class UIElement
    {
    }
}
