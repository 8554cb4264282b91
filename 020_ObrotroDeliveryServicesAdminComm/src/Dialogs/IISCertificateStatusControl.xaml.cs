/*
 * Code-behind for a WPF user control that only loads its XAML markup through InitializeComponent
 * when constructed.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Common.Dialogs
{
    /// <summary>
    /// Interaction logic for IISCertificateStatusControl.xaml
    /// </summary>
    public partial class IISCertificateStatusControl : UserControl
    {
        public IISCertificateStatusControl()
        {
            InitializeComponent();
        }
    }
}
