/*
 * Button subclass that adds no members; its constructor is empty, so it behaves as a plain Button.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    using System.Windows.Controls;

    public class DownArrow : Button
    {
        public DownArrow()
        {
        }
    }
}
