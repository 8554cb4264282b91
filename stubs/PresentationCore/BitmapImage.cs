// Stand-in for WPF's BitmapImage (PresentationCore) where WPF is absent, so the types that hold an
// image load. Nothing is decoded.
namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
    }
}
