/*
 * Builds the read-only display control from its markup and sets the supplied view model as its
 * data context for its bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.RalveVan.ProGraphics
{
    /// <summary>
    /// Interaction logic for MinMaxView.xaml
    /// </summary>
    public partial class MinMaxView : UserControl
    {
        public MinMaxView(ProGraphicsViewModel viewModel)
        {
            InitializeComponent();
        this.DataContext = viewModel;
        }
    }
}
