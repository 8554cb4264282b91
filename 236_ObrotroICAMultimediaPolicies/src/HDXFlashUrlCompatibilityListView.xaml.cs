/*
 * Read-only list control that only binds the given list view model as its DataContext.
 */
using System.Windows.Controls;

namespace Obrotro.ICA.MultimediaPolicies
{
    public partial class HDXFlashUrlCompatibilityListView : UserControl
    {
        public HDXFlashUrlCompatibilityListView(HDXFlashUrlCompatibilityListViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
