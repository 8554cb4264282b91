/*
 * Code-behind for a XAML-defined user control; the constructor just loads its markup via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for StatusMessageControl.xaml
    /// </summary>
    public partial class StatusMessageControl : UserControl
    {
        public StatusMessageControl()
        {
            InitializeComponent();
        }

    }
}
