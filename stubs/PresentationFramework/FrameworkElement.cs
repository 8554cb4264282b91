// Stand-in for WPF's FrameworkElement (PresentationFramework) where WPF is absent: the base of the
// project's views, with the data context that view models are handed in. Nothing is drawn.
namespace System.Windows
{
    public class FrameworkElement
    {
        public object DataContext { get; set; }
    }
}
