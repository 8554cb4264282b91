/*
 * Dialog that hosts AddClusterMemberViewModel and begins adding the member once the window has
 * loaded.
 */
using System.Windows;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.AddClusterMember
{
    /// <summary>
    /// Interaction logic for AddClusterMemberDialog.xaml
    /// </summary>
    public partial class AddClusterMemberDialog : MMCOkCancelDialog<AddClusterMemberViewModel>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AddClusterMemberDialog()
        {
            InitializeComponent();
            InitializeViewModel();
            ViewModel.Dispatcher = Dispatcher;
            // The work starts on Loaded rather than in the constructor, so the window is shown
            // before the view model starts the add.
            this.Loaded += this.StartAddMember;
        }

        private void StartAddMember(object sender, RoutedEventArgs routedEventArgs)
        {
            ViewModel.Initialize();
        }
    }
}
