/*
 * Code-behind for a WPF control that builds its XAML tree and then binds it to the given
 * ShadowAllowUsersViewModel as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Obrotro.ShadowPolicyUI
{
    public partial class CtlAllowUsersView : UserControl
    {
        public CtlAllowUsersView(ShadowAllowUsersViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
