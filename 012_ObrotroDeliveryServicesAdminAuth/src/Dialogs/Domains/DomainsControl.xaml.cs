/*
 * Code-behind for a WPF control. The constructor builds the XAML-defined controls with
 * InitializeComponent and only then calls InitializeViewModel, so view model setup runs after the
 * controls exist.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Logging;


namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains
{
    /// <summary>
    /// Interaction logic for DomainsFormControl.xaml
    /// </summary>
    public partial class DomainsControl
    {
        public DomainsControl()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
