namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.SilentAuthentication
{
    using ViewModels;

    /// <summary>
    /// This class implements the move Silent Authentication url down command.
    /// </summary>
    public class MoveSilentAuthenticationUrlDownCommand : SilentAuthenticationCommandBase
    {

        /// <summary>
        /// Initializes a new instance of the MoveSilentAuthenticationUrlDownCommand class.
        /// </summary>
        /// <param name="viewModel">The view model that is being modified by this command</param>
        public MoveSilentAuthenticationUrlDownCommand(SilentAuthenticationViewModel viewModel) : base(viewModel) { }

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
            if (string.IsNullOrEmpty(ViewModel.SelectedSilentAuthenticationUrl)) { return false; }

            var index = SelectedSilentAuthenticationUrlIndex();
            // The last entry cannot move down, which keeps the insert index within range; -1 for
            // an unmatched selection fails too.
            return index >= 0 && index < ViewModel.SilentAuthenticationUrls.Count - 1;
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
            var selectedUrl = ViewModel.SelectedSilentAuthenticationUrl;
            var selectedSilentAuthSvrIndex = SelectedSilentAuthenticationUrlIndex();
            // Example: in [x,y,z], moving y removes it to give [x,z], then inserting at 2 gives
            // [x,z,y].
            var moveDestinationIndex = selectedSilentAuthSvrIndex + 1;

            ViewModel.SilentAuthenticationUrls.RemoveAt(selectedSilentAuthSvrIndex);
            ViewModel.SilentAuthenticationUrls.Insert(moveDestinationIndex, selectedUrl);
            // The moved entry is reselected after removal and reinsertion.
            ViewModel.SelectedSilentAuthenticationUrl = selectedUrl;
        }
    }
}
