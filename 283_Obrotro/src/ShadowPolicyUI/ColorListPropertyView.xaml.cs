/*
 * Code-behind for a WPF control: InitializeComponent builds the XAML tree first, and then the
 * given MultiPortViewModel becomes the DataContext for its bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Obrotro.ICAPolicies;

namespace Obrotro.ShadowPolicyUI
{
    public partial class MultiPortView : UserControl
    {
        public MultiPortView(MultiPortViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
        
    }
}
