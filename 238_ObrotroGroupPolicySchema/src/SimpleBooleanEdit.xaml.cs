/*
 * Edit control for boolean settings, bound to the given SimpleBooleanViewModel through
 * DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Obrotro.GroupPolicy.Schema
{
	public partial class SimpleBooleanEdit : UserControl
	{
		public SimpleBooleanEdit(SimpleBooleanViewModel viewModel)
		{
			this.InitializeComponent();
			this.DataContext = viewModel;
		}
	}
}
