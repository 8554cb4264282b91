/*
 * WPF user control code-behind that adds no behavior beyond loading its XAML-declared layout.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Controls
{
    public partial class MerchandisingServerUpdaterControl : UserControl
    {
        public MerchandisingServerUpdaterControl()
        {
            // Generated from the paired XAML, this builds the element tree; named child elements
            // stay null until it runs.
            this.InitializeComponent();
        }
    }
}
