/*
 * Read-only view for enumeration settings; it keeps the given SimpleEnumerationViewModel and makes
 * it the DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Obrotro.GroupPolicy.Schema
{
	public partial class SimpleEnumerationView : UserControl
	{
		public SimpleEnumerationView(SimpleEnumerationViewModel viewModel)
		{
			this.InitializeComponent();
			this.ViewModel = viewModel;
			this.DataContext = this.ViewModel;
		}

		private SimpleEnumerationViewModel ViewModel
		{
			get;
			set;
		}
	}
}
