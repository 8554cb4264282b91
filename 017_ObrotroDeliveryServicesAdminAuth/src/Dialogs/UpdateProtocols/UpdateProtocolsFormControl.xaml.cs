/*
 * Code-behind for the update protocols OK/Cancel dialog, loading its XAML and then its view model.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;


namespace Obrotro.DeliveryServices.Admin.Authentication.Dialogs.UpdateProtocols
{
    public partial class UpdateProtocolsFormControl : MMCOkCancelDialog<UpdateProtocolsFormViewModel>
    {
        public UpdateProtocolsFormControl()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
        }
    }
}
