/*
 * Reuses the embedded overview control but hides its service URL label and text box. Both named
 * elements must be found, otherwise neither is hidden and both stay visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Controls
{
    public partial class SitePropertiesControl : UserControl
    {
        public SitePropertiesControl()
        {
            InitializeComponent();
            TextBlock serviceUrlName = OverviewControl.FindName("ServiceUrlName") as TextBlock;
            TextBox serviceUrl = OverviewControl.FindName("ServiceUrl") as TextBox;
            if (serviceUrlName != null && serviceUrl != null)
            {
                serviceUrlName.Visibility = Visibility.Collapsed;
                serviceUrl.Visibility = Visibility.Collapsed;
            }
        }
    }
}
