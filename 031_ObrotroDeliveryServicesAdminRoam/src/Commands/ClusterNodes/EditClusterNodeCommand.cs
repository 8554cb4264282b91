namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.ClusterNodes
{
    using System.Windows.Forms;
    using Presentation.Dialogs;
    using Properties;
    using ViewModels;
    using Views;

    
    
    /// <summary>
    /// This class implements the edit cluster node command.
    /// </summary>
    public class EditClusterNodeCommand : ClusterNodesCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the EditClusterNodeCommand class.
        /// </summary>
        /// <param name="viewModel">The view model that is modified by this command</param>
        public EditClusterNodeCommand(ClusterNodesViewModel viewModel) : base(viewModel) { }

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
            // Enabled only when a node is selected; an empty or null selection would give index -1
            // in Execute.
            return !string.IsNullOrEmpty(ViewModel.SelectedClusterNode);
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
            Utils.Logging.Logger.TraceInfo("EditClusterNodeCommand.Execute");
            using (var dialog = new MMCDialogHost<AddEditSilentAuthenticationServer, AddEditSilentAuthenticationServerViewModel>())
            {
                var viewMode = dialog.ViewModel;
                viewMode.WindowTitle = Resources.AddEditApplianceDialog_EditTitle;
                viewMode.CustomValidation = true;
                viewMode.CustomValidationMethod = ValidateClusterNode;
                viewMode.CurrentServerList = ViewModel.ClusterNodes;
                viewMode.ServerAddress = ViewModel.SelectedClusterNode;
                // Passing the current address as the original lets validation accept it unchanged
                // instead of reporting it as a duplicate of itself.
                viewMode.OriginalServerAddress = ViewModel.SelectedClusterNode;
                viewMode.AddressLabel = Resources.AddEditApplianceDialog_ApplianceAddress;
                viewMode.ResourceURL = string.Empty;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The index is looked up after the dialog closes, so it reflects the list as
                    // it stands at that moment. Removing then inserting at the same index keeps
                    // the node's position in the list.
                    var selectedClusterIndex = SelectedClusterNodeIndex();
                    ViewModel.ClusterNodes.RemoveAt(selectedClusterIndex);
                    ViewModel.ClusterNodes.Insert(selectedClusterIndex, viewMode.ServerAddress);
                }
            }
        }
    }
}
