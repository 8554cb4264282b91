/*
 * Code-behind whose constructor only loads the control's XAML through InitializeComponent, with no
 * logic of its own.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    using Obrotro.DeliveryServices.Admin.Presentation.Model;

    public partial class KeyValueListControl : UserControl
    {
        public KeyValueListControl()
        {
            InitializeComponent();
        }
    }
}
