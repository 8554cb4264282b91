/*
 * Builds the edit control from its markup and sets the supplied view model as its data context, so
 * the markup's bindings resolve against it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.RalveVan.ProGraphics
{
    /// <summary>
    /// Interaction logic for MinMaxEdit.xaml
    /// </summary>
    public partial class MinMaxEdit : UserControl
    {
        public MinMaxEdit(ProGraphicsViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
