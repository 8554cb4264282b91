// Stand-in for WPF's HeaderedContentControl (PresentationFramework) where WPF is absent: the base class
// of the project's dialogs (OK/Cancel dialog bodies), so their types load. Nothing is shown.
namespace System.Windows.Controls
{
    public class HeaderedContentControl : ContentControl
    {
    }
}
