namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.SilentAuthentication
{
    using System.Windows.Forms;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Properties;
    using ViewModels;
    using Views;


    /// <summary>
    /// This class implements the edit Silent Authentication url command.
    /// </summary>
    public class EditSilentAuthenticationUrlCommand : SilentAuthenticationCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the EditSilentAuthenticationUrlCommand class.
        /// </summary>
        /// <param name="viewModel">The view model that is modified by this command</param>
        public EditSilentAuthenticationUrlCommand(SilentAuthenticationViewModel viewModel) : base(viewModel) { }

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
            // Edit needs a selected URL to prefill the dialog and find its index.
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
            Utils.Logging.Logger.TraceInfo("EditSilentAuthenticationUrlCommand.Execute");
            using (var dialog = new MMCDialogHost<AddEditSilentAuthenticationServer, AddEditSilentAuthenticationServerViewModel>())
            {
                var viewMode = dialog.ViewModel;
                //fill in values that are required
                viewMode.WindowTitle = Resources.EditSilentAuthCommand_EditSilentAuthServer_Title;
                viewMode.CurrentServerList = ViewModel.SilentAuthenticationUrls;
                viewMode.HelpText = Resources.AddSilentAuthUrlCommand_ExampleAccessControllerCallbackUrl;
                // The callback path is removed so only the server part is edited; Replace strips
                // every occurrence of the path.
                viewMode.ServerAddress = ViewModel.SelectedSilentAuthenticationUrl.Replace(Resources.SilentAuth_SilentAuthCallbackURL_Static, string.Empty);
                // The full stored URL is passed as the original so validation can recognize the
                // unchanged value.
                viewMode.OriginalServerAddress = ViewModel.SelectedSilentAuthenticationUrl;
                viewMode.AddressLabel = Resources.AddSilentAuthUrlCommand_AddSilentAuthServer_Label;
                viewMode.ResourceURL = Resources.SilentAuth_SilentAuthCallbackURL_Static;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The index is taken before removal, and the same index is reused to keep the
                    // entry's position.
                    var selectedSilentAuthUrlIndex = SelectedSilentAuthenticationUrlIndex();
                    ViewModel.SilentAuthenticationUrls.RemoveAt(selectedSilentAuthUrlIndex);
                    // trim off extra slashes, if any
                    viewMode.ServerAddress = viewMode.ServerAddress.TrimEnd(new char[] { '/' });

                    // The entry is rebuilt as trimmed address plus callback path, the same shape
                    // Add produces.
                    ViewModel.SilentAuthenticationUrls.Insert(selectedSilentAuthUrlIndex, viewMode.ServerAddress + Resources.SilentAuth_SilentAuthCallbackURL_Static);
                }
            }
        }
    }
}
