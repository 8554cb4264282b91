namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
	/// <summary>
	/// Only OK and OKCancel exist, so no Yes/No choice can be offered.
	/// </summary>
	public enum CustomMessageBoxButton
	{
		OK,
		OKCancel,

		// The names that the feature plug-ins ask for these button sets under; a yes/no question
		// is asked with OK and Cancel.
		OkCancel = OKCancel,
		OKCancelButton = OKCancel,
		YesNo = OKCancel
	}

}
