using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
#pragma warning restore 1587

    ///<summary>
    ///Interaction logic for SilentAuthentication.xaml
    ///</summary>
    public partial class SilentAuthentication: WizardPageBase
    {
        /// <summary>
        /// Represents the identifier of the page.
        /// </summary>
        public new const string PageId = "GatewaySilentAuthenticationPage";

        /// <summary>
        /// Initializes a new instance of the SilentAuthentication class.
        /// </summary>
        public SilentAuthentication() : base(PageId)
        {
            // The base already received PageId, whose new constant hides the base member; code
            // reading PageId through WizardPageBase does not see this value.
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the SilentAuthentication class.
        /// </summary>
        /// <param name="viewModel"></param>
        public SilentAuthentication(SilentAuthenticationViewModel viewModel) : this()
        {
            // Set after this() has created SilentAuthControl, which inherits the view model
            // through DataContext unless it sets its own.
            this.DataContext = viewModel;
        }
    }

#pragma warning restore 1591
}
