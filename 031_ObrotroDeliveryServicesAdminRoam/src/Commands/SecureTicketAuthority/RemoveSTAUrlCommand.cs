namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.SecureTicketAuthority
{
    using ViewModels;

    /// <summary>
    /// This class implements the remove Secure Ticket Authority Url command.
    /// </summary>
    public class RemoveSTAUrlCommand : STAUrlCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the RemoveSTAUrlCommand class.
        /// </summary>
        /// <param name="viewModel">The view modelthat is modified by this command</param>
        public RemoveSTAUrlCommand(SecureTicketAuthorityViewModel viewModel)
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
            // Execute removes by index, so a selection is required.
            return !string.IsNullOrEmpty(ViewModel.SelectedSecureTicketAuthorityUrl);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command.  If the command does not require data to be passed, this object can be set to null.
        /// </param>
        public override void Execute(object parameter)
        {
            // The first entry equal to the selection is the one removed.
            var selectedSTAUrlIndex = SelectedSTAUrlIndex();
            if (selectedSTAUrlIndex < 0)
            {
                return;
            }

            ViewModel.SecureTicketAuthorityUrls.RemoveAt(selectedSTAUrlIndex);
        }
    }
}
