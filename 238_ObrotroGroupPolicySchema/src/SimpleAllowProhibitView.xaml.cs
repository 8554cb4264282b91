/*
 * Read-only view for allow/prohibit settings, bound to the given SimpleAllowProhibitViewModel
 * through DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Obrotro.GroupPolicy.Schema
{
	public partial class SimpleAllowProhibitView : UserControl
	{
		public SimpleAllowProhibitView(SimpleAllowProhibitViewModel viewModel)
		{
			this.InitializeComponent();
			this.DataContext = viewModel;
		}
	}
}
