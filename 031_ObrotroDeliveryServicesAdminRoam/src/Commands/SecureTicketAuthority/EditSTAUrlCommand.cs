namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.SecureTicketAuthority
{
    using System.Windows.Forms;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using ViewModels;
    using Views;



    /// <summary>
    /// This class implements the edit Secure Ticket Authority url command.
    /// </summary>
    public class EditSTAUrlCommand : STAUrlCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the EditSTAUrlCommand class.
        /// </summary>
        /// <param name="viewModel">The view model that is modified by this command</param>
        public EditSTAUrlCommand(SecureTicketAuthorityViewModel viewModel) : base(viewModel) { }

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
            return !string.IsNullOrEmpty(ViewModel.SelectedSecureTicketAuthorityUrl);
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
            Utils.Logging.Logger.TraceInfo("EditSTAUrlCommand.Execute");
            using (var dialog = new MMCDialogHost<AddEditSilentAuthenticationServer, AddEditSilentAuthenticationServerViewModel>())
            {
                // The fixed resource path is stripped so the dialog shows only the server part;
                // Replace removes every occurrence, not just the trailing one.
                var server = ViewModel.SelectedSecureTicketAuthorityUrl.Replace(Properties.Resources.AddSTAUrlCommand_AddSTAServerResource_Label, string.Empty);
                var viewMode = dialog.ViewModel;

                viewMode.CurrentServerList = ViewModel.SecureTicketAuthorityUrls;
                viewMode.ServerAddress = server;
                // The original value keeps the full URL with its resource path, while
                // ServerAddress holds the stripped form.
                viewMode.OriginalServerAddress = ViewModel.SelectedSecureTicketAuthorityUrl;
                viewMode.AddressLabel = Properties.Resources.AddSTAUrlCommand_AddSTAServer_Label;
                viewMode.ResourceURL = Properties.Resources.AddSTAUrlCommand_AddSTAServerResource_Label;
                viewMode.HelpText = Properties.Resources.AddSTAUrlCommand_ExamlpleSTAUrl;
                viewMode.WindowTitle = Properties.Resources.EditSTAUrlCommand_EditSecureTicketAuthority_Title;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Removal and insertion use the same index, so the edited URL stays in its
                    // place in the priority order.
                    var selectedSecureTicketAuthorityUrlIndex = SelectedSTAUrlIndex();
                    ViewModel.SecureTicketAuthorityUrls.RemoveAt(selectedSecureTicketAuthorityUrlIndex);

                    // trim off extra slashes, if any
                    viewMode.ServerAddress = viewMode.ServerAddress.TrimEnd(new char[] { '/' });

                    var fqdnp = viewMode.ServerAddress + Properties.Resources.AddSTAUrlCommand_AddSTAServerResource_Label;
                    // The server part is rebuilt the same way Add builds it: trailing slashes
                    // trimmed, then the resource path appended.
                    ViewModel.SecureTicketAuthorityUrls.Insert(selectedSecureTicketAuthorityUrlIndex, fqdnp);

                    // The selection is reset to the new value because the old string is no longer
                    // in the list.
                    ViewModel.SelectedSecureTicketAuthorityUrl = fqdnp;
                }
            }
        }
    }
}
