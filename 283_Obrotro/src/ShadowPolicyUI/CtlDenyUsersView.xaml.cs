/*
 * Code-behind for a WPF control that builds its XAML tree and then binds it to the given
 * ShadowDenyUsersViewModel as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Obrotro.ShadowPolicyUI
{
    public partial class CtlDenyUsersView : UserControl
    {
        public CtlDenyUsersView(ShadowDenyUsersViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
