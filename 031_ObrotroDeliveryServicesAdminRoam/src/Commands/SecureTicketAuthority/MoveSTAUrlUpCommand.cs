namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.SecureTicketAuthority
{
    using ViewModels;

    /// <summary>
    /// This class implements the move Secure Ticket Authority url up command.
    /// </summary>
    public class MoveSTAUrlUpCommand : STAUrlCommandBase
    {

        /// <summary>
        /// Initializes a new instance of the MoveSTAUrlUpCommand class.
        /// </summary>
        /// <param name="viewModel">The view model that is being modified by this command</param>
        public MoveSTAUrlUpCommand(SecureTicketAuthorityViewModel viewModel) : base(viewModel) { }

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
            // With no selection there is nothing to move up.
            if (string.IsNullOrEmpty(ViewModel.SelectedSecureTicketAuthorityUrl)) { return false; }

            var index = SelectedSTAUrlIndex();
            // The first entry cannot move up, and -1 for an unmatched selection also fails this
            // check.
            return index > 0;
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
            var selectedServerAddress = ViewModel.SelectedSecureTicketAuthorityUrl;
            var selectedAuthSvrIndex = SelectedSTAUrlIndex();
            // Example: moving "b" in [a,b,c] removes it to give [a,c], then inserting at 0 gives
            // [b,a,c].
            var moveDestinationIndex = selectedAuthSvrIndex - 1;

            ViewModel.SecureTicketAuthorityUrls.RemoveAt(selectedAuthSvrIndex);
            ViewModel.SecureTicketAuthorityUrls.Insert(moveDestinationIndex, selectedServerAddress);
            // The moved entry is reselected so repeated clicks keep moving the same item.
            ViewModel.SelectedSecureTicketAuthorityUrl = selectedServerAddress;
        }
    }
}
