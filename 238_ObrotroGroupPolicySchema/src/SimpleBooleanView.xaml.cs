/*
 * Read-only view for boolean settings, bound to the given SimpleBooleanViewModel through
 * DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Obrotro.GroupPolicy.Schema
{
	public partial class SimpleBooleanView : UserControl
	{
		public SimpleBooleanView(SimpleBooleanViewModel viewModel)
		{
			this.InitializeComponent();
			this.DataContext = viewModel;
		}
	}
}
