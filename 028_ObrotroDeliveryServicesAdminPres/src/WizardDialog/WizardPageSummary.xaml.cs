/*
 * Code-behind for the wizard's summary page: it passes the id SummaryPage to its base and can be
 * bound to a summary view model.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
	/// <summary>
	/// Interaction logic for WizardPageSummary.xaml
	/// </summary>
	public partial class WizardPageSummary : WizardPageBase
	{
		public const string PageId = "SummaryPage";

		public WizardPageSummary()
			: base(WizardPageSummary.PageId)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chains to the parameterless constructor, then sets viewModel as the DataContext.
		/// </summary>
		public WizardPageSummary(SummaryViewModelBase viewModel)
			: this()
		{
			InitializeComponent();
			this.DataContext = viewModel;
		}
	}
}
