namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Only a distinct type, so a style keyed on UpArrow can restyle this button.
    /// </summary>
    public class UpArrow : Button
    {
        public UpArrow()
        {
        }
    }
}
