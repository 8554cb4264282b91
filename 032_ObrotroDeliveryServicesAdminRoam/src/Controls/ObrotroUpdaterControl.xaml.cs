/*
 * WPF user control code-behind whose constructor only loads the layout from its paired XAML.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Controls
{
    public partial class ObrotroUpdaterControl : UserControl
    {
        public ObrotroUpdaterControl()
        {
            this.InitializeComponent();
        }
    }
}
