namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.SecureTicketAuthority
{
    using ViewModels;

    /// <summary>
    /// This class implements the move Secure Ticket Authority url down command.
    /// </summary>
    public class MoveSTAUrlDownCommand : STAUrlCommandBase
    {

        /// <summary>
        /// Initializes a new instance of the MoveSTAUrlDownCommand class.
        /// </summary>
        /// <param name="viewModel">The view model that is being modified by this command</param>
        public MoveSTAUrlDownCommand(SecureTicketAuthorityViewModel viewModel) : base(viewModel) { }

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
            // With no selection there is nothing to move down.
            if (string.IsNullOrEmpty(ViewModel.SelectedSecureTicketAuthorityUrl)) { return false; }

            var index = SelectedSTAUrlIndex();
            // The last entry cannot move down; for a list of 3 only indexes 0 and 1 pass, and -1
            // for an unmatched selection fails too.
            return index >= 0 && index < ViewModel.SecureTicketAuthorityUrls.Count - 1;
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
            // The value is captured before removal so it can be reinserted and reselected.
            var selectedServerAddress = ViewModel.SelectedSecureTicketAuthorityUrl;
            var selectedAuthSvrIndex = SelectedSTAUrlIndex();
            // After RemoveAt the list is one shorter, so inserting at index+1 puts the entry one
            // place further down. Example: moving "b" in [a,b,c] removes it to give [a,c], then
            // inserting at 2 gives [a,c,b].
            var moveDestinationIndex = selectedAuthSvrIndex + 1;

            ViewModel.SecureTicketAuthorityUrls.RemoveAt(selectedAuthSvrIndex);
            ViewModel.SecureTicketAuthorityUrls.Insert(moveDestinationIndex, selectedServerAddress);
            // Removing the entry clears the list's selection, so it is set again to keep the moved
            // item highlighted.
            ViewModel.SelectedSecureTicketAuthorityUrl = selectedServerAddress;
        }
    }
}
