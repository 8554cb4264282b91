namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.SilentAuthentication
{
    using System;
    using System.Windows.Forms;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using ViewModels;
    using Views;


    /// <summary>
    /// This class implements the add Silent Authentication Urls command.
    /// </summary>
    public class AddSilentAuthenticationUrlCommand : SilentAuthenticationCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the AddSilentAuthenticationUrlCommand class.
        /// </summary>
        /// <param name="viewModel">The viewmodel that is modified by this command</param>
        public AddSilentAuthenticationUrlCommand(SilentAuthenticationViewModel viewModel)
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
            // Adding is always allowed; the dialog validates the entry.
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
            Utils.Logging.Logger.TraceInfo("AddSilentAuthenticationUrlCommand.Execute");
            using (var dialog = new MMCDialogHost<AddEditSilentAuthenticationServer, AddEditSilentAuthenticationServerViewModel>())
            {
                var viewMode = dialog.ViewModel;
                //fill in values that are required
                viewMode.WindowTitle = Properties.Resources.AddSilentAuthUrlCommand_AddSilentAuthServer_Title;
                // The current list is passed so the dialog can compare against existing entries.
                viewMode.CurrentServerList = ViewModel.SilentAuthenticationUrls;
                viewMode.HelpText = Properties.Resources.AddSilentAuthUrlCommand_ExampleAccessControllerCallbackUrl;
                viewMode.AddressLabel = Properties.Resources.AddSilentAuthUrlCommand_AddSilentAuthServer_Label;
                // The fixed callback path is shown as a suffix in the dialog and appended to the
                // stored entry.
                viewMode.ResourceURL = Properties.Resources.SilentAuth_SilentAuthCallbackURL_Static;
                // Nothing changes unless the dialog is confirmed. A null address becomes empty
                // before trimming, and the stored entry is the trimmed address plus the callback
                // path.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // trim off extra slashes, if any
                    viewMode.ServerAddress = (viewMode.ServerAddress ?? String.Empty).TrimEnd(new char[] { '/' });

                    //add to list
                    ViewModel.SilentAuthenticationUrls.Add(viewMode.ServerAddress + Properties.Resources.SilentAuth_SilentAuthCallbackURL_Static);
                }
            }   
        }
    }
}
