/*
 * Abstract base that holds the view models for a wizard's review, creating, summary and error
 * pages.
 */
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{	
	public abstract class WizardViewModelBase
	{
		public ReviewSettingsViewModelBase ReviewSettings { get; set; }
		public CreatingViewModel Creating { get; set; }		
		public SummaryViewModelBase Summary { get; set; }
		public ErrorViewModel Error { get; set; }

		/// <summary>
		/// TearDown logs, then clears only ReviewSettings and Summary; Creating and Error keep
		/// their references.
		/// </summary>
		public virtual void TearDown()
		{
			Logger.TraceInfo("WizardViewModelBase.TearDown");

			this.ReviewSettings = null;
			this.Summary = null;
		}		
	}
}
