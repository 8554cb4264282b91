/*
 * Shows a looked-up setting value by making the given SelectObjectViewViewModel its DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Management.Automation;

namespace Obrotro.GroupPolicy.Schema
{
	public sealed partial class SelectObjectView : UserControl
	{
		public SelectObjectView(SelectObjectViewViewModel model)
		{
			this.InitializeComponent();
			this.DataContext = model;
		}
	}
}
