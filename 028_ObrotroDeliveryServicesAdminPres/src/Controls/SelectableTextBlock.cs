namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Text that reads like a text block but that the user can select and copy: a read-only text
    /// box without border or background.
    /// </summary>
    public class SelectableTextBlock : TextBox
    {
        public SelectableTextBlock()
        {
            IsReadOnly = true;
            BorderThickness = new Thickness(0);
            Background = Brushes.Transparent;
        }
    }
}
