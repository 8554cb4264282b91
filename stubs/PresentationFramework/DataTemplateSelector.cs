// Stand-in for WPF's DataTemplateSelector (PresentationFramework) where WPF is absent: the base class
// of the project's template selectors, so their types load. No template is selected.
namespace System.Windows.Controls
{
    public class DataTemplateSelector
    {
    }
}
