/*
 * Code-behind for a user control whose behaviour lives in its XAML; it only loads the markup.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for ObrotroOnlineControl.xaml
    /// </summary>
    public partial class ObrotroOnlineControl : UserControl
    {
        public ObrotroOnlineControl()
        {
            this.InitializeComponent();
        }
    }
}
