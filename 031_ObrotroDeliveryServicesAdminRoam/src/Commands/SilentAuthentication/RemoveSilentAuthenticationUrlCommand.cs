namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.SilentAuthentication
{
    using ViewModels;

    /// <summary>
    /// This class implements the remove Silent Authentication Urls command.
    /// </summary>
    public class RemoveSilentAuthenticationUrlCommand : SilentAuthenticationCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the RemoveSilentAuthenticationUrlCommand class.
        /// </summary>
        /// <param name="viewModel">The view model that is modified by this command</param>
        public RemoveSilentAuthenticationUrlCommand(SilentAuthenticationViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command.  If the command does not require data to be passed,
        /// this object can be set to null.
        /// </param>
        /// <returns>
        /// true if this command can be executed; otherwise, false.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            // Removal by index requires a selection.
            return !string.IsNullOrEmpty(ViewModel.SelectedSilentAuthenticationUrl);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command.  If the command does not require data to be passed,
        /// this object can be set to null.
        /// </param>
        public override void Execute(object parameter)
        {
            // The first entry equal to the selection is the one removed.
            var selectedSilentAuthenticationUrlIndex = SelectedSilentAuthenticationUrlIndex();
            if (selectedSilentAuthenticationUrlIndex < 0)
            {
                return;
            }

            ViewModel.SilentAuthenticationUrls.RemoveAt(selectedSilentAuthenticationUrlIndex);
        }
    }
}
