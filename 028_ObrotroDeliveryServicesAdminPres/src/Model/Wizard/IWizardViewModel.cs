using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;

namespace Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard
{
	/// <summary>
	/// View Model that controls a wizard.
	/// </summary>
	public interface IWizardViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Event raised when creation completes.
		/// </summary>
		event EventHandler Completed;

		/// <summary>
		/// Event raised when creation errors.
		/// </summary>
		event EventHandler<WizardErrorEventArgs> Errored;

		/// <summary>
		/// Gets a value indicating whether the wizard has all the data.
		/// </summary>
		bool HasAllData
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether to show the back command.
		/// </summary>
		bool ShowBack
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether the back command can currently execute.
		/// </summary>
		bool CanGoBack
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether the wizard can be cancelled (technically this
		/// is always true, but this indicates that doing so will present a confirmation dialog.
		/// </summary>
		bool CanCancel
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether the wizard can be finished.
		/// </summary>
		bool CanFinish
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether the wizard can create.
		/// </summary>
		bool CanCreate
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether all the form fields are valid.
		/// </summary>
		bool IsValid
		{
			get;
		}

		/// <summary>
		/// Gets the reason the form isn't valid (if applicable).
		/// </summary>
		string InvalidReason
		{
			get;
		}

		/// <summary>
		/// Gets the number of steps to skip forward when moving from page to the next page.
		/// </summary>
		int WizardPageForwardStepSize
		{
			// A size of 1 moves to the adjacent page; a size of 2 passes over one page, for
			// example from page 2 to page 4.
			get;
		}

		/// <summary>
		/// Gets the number of steps to skip Backward when moving from page to the current page.
		/// </summary>
		int WizardPageBackwardStepSize
		{
			// This is separate from the forward size, so going back need not mirror the pages
			// skipped going forward.
			get;
		}

		/// <summary>
		/// Method called when the wizard is loaded.
		/// </summary>
		void OnShow();

		/// <summary>
		/// Updates all flags based on whether form fields are valid.
		/// </summary>
		void UpdateIsValidFlags();

		/// <summary>
		/// Gets a value indicating whether the ViewModel is busy and cannot process requests from the controller
		/// </summary>
		bool IsBusy
		{
			get;
		}

		/// <summary>
		/// Gets the name of the page
		/// </summary>
		string DisplayName
		{ 
			get; 
		}

		/// <summary>
		/// Gets a value indicating whether this page is the current page
		/// </summary>
		bool IsCurrentPage
		{
			// Unlike the other members, these two have setters, so code outside the view model can
			// mark a page as current or completed.
			get;
			set;
		}

		/// <summary>
		/// Gets a value indicating whether this page has been completed
		/// </summary>
		bool IsCompletedPage
		{
			get;
			set;
		}
	}
}
