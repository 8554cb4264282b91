namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.SecureTicketAuthority
{
    using Obrotro.DeliveryServices.Admin.Presentation.Commands;
    using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;

    /// <summary>
    /// Represents a commnad base that all of the SecureTicketAuthority Url commands will
    /// inherit 
    /// </summary>
    public abstract class STAUrlCommandBase : CommandBase<SecureTicketAuthorityViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the STAUrlCommandBase class.
        /// </summary>
        /// <param name="viewModel">this is Secure Ticket Authority url View Model shared by all of the Commands</param>
        protected STAUrlCommandBase(SecureTicketAuthorityViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Gets the index of selected Secure Ticket AuthorityUrls url.
        /// </summary>
        /// <returns>index of selected Secure Ticket AuthorityUrls index url</returns>
        protected int SelectedSTAUrlIndex()
        {
            // Returns the first entry equal to the selection, or -1 when nothing matches.
            return ViewModel.SecureTicketAuthorityUrls.IndexOf(ViewModel.SelectedSecureTicketAuthorityUrl);
        }
    }
}
