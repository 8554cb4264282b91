/*
 * WPF editor control for server group filters; it binds to the view model it is given and forwards
 * Filter to it.
 */
using System.Windows.Controls;
using Obrotro.GroupPolicy.Filters.ViewModel;

namespace Obrotro.GroupPolicy.Filters.Views
{
    /// <summary>
    /// The view corresponding to server group filter view models
    /// </summary>
    public partial class ServerGroupFilterEdit : UserControl, IFilterEdit
    {
        public ServerGroupFilterEdit(ServerGroupFilterViewModel viewModel)
        {
            InitializeComponent();
            DataContext = ViewModel = viewModel;
        }

        /// <summary>
        /// Replacing ViewModel later redirects Filter but leaves DataContext on the original view
        /// model.
        /// </summary>
        public ServerGroupFilterViewModel ViewModel { get; set; }

        public IFilter Filter
        {
            get { return ViewModel.Filter; }
            set { ViewModel.Filter = value; }
        }
    }
}
