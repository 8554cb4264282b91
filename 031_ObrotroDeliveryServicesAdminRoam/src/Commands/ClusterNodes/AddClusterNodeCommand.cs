namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.ClusterNodes
{
    using System.Windows.Forms;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using ViewModels;
    using Views;

    /// <summary>
    /// This class implements the add cluster node command.
    /// </summary>
    public class AddClusterNodeCommand : ClusterNodesCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the AddClusterNodesCommand class.
        /// </summary>
        /// <param name="viewModel">The viewmodel that is modified by this command</param>
        public AddClusterNodeCommand(ClusterNodesViewModel viewModel) : base(viewModel) { }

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
            Utils.Logging.Logger.TraceInfo("AddClusterNodeCommand.Execute");
            // The dialog host is disposed when the using block ends, so the address is read from
            // its view model before leaving the block.
            using (var dialog = new MMCDialogHost<AddEditSilentAuthenticationServer, AddEditSilentAuthenticationServerViewModel>())
            {
                var viewMode = dialog.ViewModel;
                viewMode.WindowTitle = Properties.Resources.AddEditApplianceDialog_AddTitle;
                // Turning on custom validation routes the dialog's check through
                // ValidateClusterNode, which rejects invalid host names and duplicates against
                // CurrentServerList.
                viewMode.CustomValidation = true;
                viewMode.CustomValidationMethod = ValidateClusterNode;
                viewMode.CurrentServerList = ViewModel.ClusterNodes;
                viewMode.AddressLabel = Properties.Resources.AddEditApplianceDialog_ApplianceAddress;
                // Appliance addresses carry no fixed resource suffix, so the suffix shown in the
                // dialog is empty.
                viewMode.ResourceURL = string.Empty;
                viewMode.HelpText = Properties.Resources.AddEditApplianceDialog_HelpText;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The address is stored exactly as entered, with no slash trimming or suffix,
                    // unlike the ticket authority and callback lists.
                    ViewModel.ClusterNodes.Add(viewMode.ServerAddress);
                }
            }
        }
    }
}
