using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
    /// <summary>
    /// Interaction logic for SecureTicketAuthority.xaml
    /// </summary>
    public partial class SecureTicketAuthority : WizardPageBase
    {
        /// <summary>
        /// Represents the id of the page.
        /// </summary>
        public new const string PageId = "GatewaySecureTicketAuthorityPage";

        #region Constructors
        /// <summary>
        /// Passes this page's id to the base; the new constant hides the base member, so code
        /// reading PageId through WizardPageBase does not see it.
        /// </summary>
        public SecureTicketAuthority() : base(PageId)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the SecureTicketAuthority class.
        /// </summary>
        /// <param name="viewModel"></param>
        public SecureTicketAuthority(SecureTicketAuthorityViewModel viewModel)
            : this()
        {
            // Set after this() has built STAControl, which inherits the view model as its
            // DataContext.
            this.DataContext = viewModel;
        }
        #endregion

    }
}
