namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.ClusterNodes
{
    using ViewModels;

    /// <summary>
    /// This class implements the remove cluster node command.
    /// </summary>
    public class RemoveClusterNodeCommand : ClusterNodesCommandBase
    {
        #region Constructors 

        /// <summary>
        /// Initializes a new instance of the RemoveClusterNodeCommand class.
        /// </summary>
        /// <param name="viewModel">The view modelthat is modified by this command</param>
        public RemoveClusterNodeCommand(ClusterNodesViewModel viewModel)
            : base(viewModel)
        {
        }

        #endregion // Constructors 

        #region Methods and related properties 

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
            // Execute removes by index, so it must only run while a node is selected.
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
            // If the selected string appears more than once, the first occurrence is the one
            // removed.
            var selectedClusterNodeIndex = SelectedClusterNodeIndex();
            if (selectedClusterNodeIndex < 0)
            {
                return;
            }

            ViewModel.ClusterNodes.RemoveAt(selectedClusterNodeIndex);
        }

        #endregion // Methods and related properties 
    }
}
