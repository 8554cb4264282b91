/*
 * Code-behind for a user control that adds nothing in code; the constructor just builds its
 * XAML-defined element tree.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.CreateSite.Controls
{
    /// <summary>
    /// Interaction logic for StoreLocationControl.xaml
    /// </summary>
    public partial class StoreLocationControl : UserControl
    {
        #region Construction and Destruction

        public StoreLocationControl()
        {
            InitializeComponent();
        }
        #endregion

    }
}
