using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
#pragma warning restore 1587

    ///<summary>
    ///Interaction logic for ManageSilentAuthentication.xaml
    ///</summary>
    public partial class ManageSilentAuthentication : MMCOkCancelDialog<ManageSilentAuthenticationViewModel>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ManageSilentAuthentication class.
        /// </summary>
        public ManageSilentAuthentication()
        {
            // Creates SilentAuthenticationCntrl from XAML before InitializeViewModel runs, so the
            // view model is set up only after the dialog content exists.
            this.InitializeComponent();

            this.InitializeViewModel();
        }
        #endregion
    }

#pragma warning restore 1591
}
