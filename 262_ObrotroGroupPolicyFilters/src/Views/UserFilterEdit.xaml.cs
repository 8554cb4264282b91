/*
 * WPF editor control for user filters; the view model passed in becomes its binding source and
 * holds the filter it edits.
 */
using System.Windows.Controls;
using Obrotro.GroupPolicy.Filters.ViewModel;

namespace Obrotro.GroupPolicy.Filters.Views
{
    /// <summary>
    /// Interaction logic for UserFilterEdit.xaml
    /// </summary>
    public partial class UserFilterEdit : UserControl, IFilterEdit
    {
        /// <summary>
        /// A user filter control
        /// </summary>
        public UserFilterEdit(UserFilterViewModel viewModel)
        {
            InitializeComponent();
            DataContext = ViewModel = viewModel;
        }

        /// <summary>
        /// The private setter is used only by the constructor, so Filter and the bindings share one
        /// view model.
        /// </summary>
        public UserFilterViewModel ViewModel { get; private set; }

        public IFilter Filter
        {
            get { return ViewModel.Filter; }
            set { ViewModel.Filter = value; }
        }
    }
}
