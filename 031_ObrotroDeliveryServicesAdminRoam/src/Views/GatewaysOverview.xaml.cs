/*
 * WPF user control whose code-behind only loads its XAML layout and adds no behavior.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
    /// <summary>
    /// Interaction logic for GatewaysOverview.xaml
    /// </summary>
    public partial class GatewaysOverview : UserControl
    {
        #region Constructor

        public GatewaysOverview()
        {
            // Named elements from the XAML stay null until this call loads the markup.
            InitializeComponent();
        }

        #endregion Constructor 
    }
}
