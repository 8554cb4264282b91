/*
 * Code-behind for a list user control with no logic of its own; construction only loads the markup
 * from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.Console.CommonControls.ListControls;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Controls
{
    /// <summary>
    /// Interaction logic for SitesListControl.xaml
    /// </summary>
    public partial class SitesListControl : UserControl
    {
        public SitesListControl()
        {
            InitializeComponent();
        }
    }
}
