/*
 * Editable list control that binds to the shared list view model and opens the edit dialog when a
 * row is double-clicked.
 */
using System.Windows.Controls;

namespace Obrotro.ICA.MultimediaPolicies
{
    public partial class HDXFlashUrlCompatibilityListEdit : UserControl
    {
        HDXFlashUrlCompatibilityListViewModel _viewModel;

        public HDXFlashUrlCompatibilityListEdit(HDXFlashUrlCompatibilityListViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
        }

        /// <summary>
        /// Events Handler to launch edit HDX Flash Url Compatibilty dialog box 
        /// </summary>
        private void ListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Passes itself as the parameter so the command can find this control's window and
            // make it the dialog owner.
            if (_viewModel.EditCommand.CanExecute(null))
                _viewModel.EditCommand.Execute(this);
        }
    }
}
