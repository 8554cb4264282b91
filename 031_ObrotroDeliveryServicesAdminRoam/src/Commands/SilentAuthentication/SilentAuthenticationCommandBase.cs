using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.SilentAuthentication
{
    /// <summary>
    /// Represents a commnad base that all of the SilentAuthenticationUrl url commands will inherit
    /// </summary>
    public abstract class SilentAuthenticationCommandBase : CommandBase<SilentAuthenticationViewModel>
    {
        /// <summary>
        /// Constructor of the silent authentication command base
        /// </summary>
        /// <param name="viewModel">Silent Authentication Url View Model shared by all of the Commands</param>
        protected SilentAuthenticationCommandBase(SilentAuthenticationViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Gets the index of selected silent authentication url.
        /// </summary>
        /// <returns>index of selected silent authentication index url</returns>
        protected int SelectedSilentAuthenticationUrlIndex()
        {
            // Returns the first entry equal to the selected URL, or -1 when nothing matches.
            return ViewModel.SilentAuthenticationUrls.IndexOf(ViewModel.SelectedSilentAuthenticationUrl);
        }
    }
}
