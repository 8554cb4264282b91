/*
 * A WPF window that builds its XAML-defined controls, then uses the given view model as the source
 * for their bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.ICA.MultimediaPolicies
{
    /// <summary>
    /// Interaction logic for HDXFlashUrlCompatibilityEdit.xaml
    /// </summary>
    public partial class HDXFlashUrlCompatibilityEdit : Window
    {
        public HDXFlashUrlCompatibilityEdit(HDXFlashUrlCompatibilityViewModel viewModel)
        {
            InitializeComponent();
            // Bindings declared in the XAML resolve against this view model.
            DataContext = viewModel;
        }
    }
}
