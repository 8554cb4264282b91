/*
 * Code-behind for the add/edit domain dialog, an OK/Cancel dialog bound to AddEditDomainViewModel,
 * whose view model is set up after the XAML components are created.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains
{
    public partial class AddEditDomain : MMCOkCancelDialog<AddEditDomainViewModel>
    {
        public AddEditDomain()
        {
            InitializeComponent();
            InitializeViewModel();     
        }       
    }
}
