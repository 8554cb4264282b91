namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.SecureTicketAuthority
{
    using System;
    using System.Windows.Forms;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using ViewModels;
    using Views;

    /// <summary>
    /// This class implements the add Secure Ticket Authority Urls command.
    /// </summary>
    public class AddSTAUrlCommand : STAUrlCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the AddSTAUrlCommand class.
        /// </summary>
        /// <param name="viewModel">The viewmodel that is modified by this command</param>
        public AddSTAUrlCommand(SecureTicketAuthorityViewModel viewModel) : base(viewModel) { }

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
            // Adding is always allowed; the dialog decides whether an address is accepted.
            return true;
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
            Utils.Logging.Logger.TraceInfo("AddSTAUrlCommand.Execute");
            using (var dialog = new MMCDialogHost<AddEditSilentAuthenticationServer, AddEditSilentAuthenticationServerViewModel>())
            {
                var viewMode = dialog.ViewModel;
                viewMode.CurrentServerList = ViewModel.SecureTicketAuthorityUrls;
                viewMode.AddressLabel = Properties.Resources.AddSTAUrlCommand_AddSTAServer_Label;
                viewMode.ResourceURL = Properties.Resources.AddSTAUrlCommand_AddSTAServerResource_Label;
                viewMode.HelpText = Properties.Resources.AddSTAUrlCommand_ExamlpleSTAUrl;
                viewMode.WindowTitle = Properties.Resources.AddSTAUrlCommand_AddSecureTicketAuthority_Title;

                // Only a confirmed dialog changes the list; cancel leaves it untouched.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // trim off extra slashes, if any
                    viewMode.ServerAddress = (viewMode.ServerAddress ?? String.Empty).TrimEnd(new char[] { '/' });

                    // The stored entry is the trimmed address with the fixed resource path
                    // appended, so the list holds complete URLs, not bare hosts.
                    var fqdnp = viewMode.ServerAddress + Properties.Resources.AddSTAUrlCommand_AddSTAServerResource_Label;

                    ViewModel.SecureTicketAuthorityUrls.Add(fqdnp);
                }
            }
        }
    }
}
