namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
	/// <summary>
	/// Only OK and OKCancel exist, so no Yes/No choice can be offered.
	/// </summary>
	public enum CustomMessageBoxButton
	{
		OK,
		OKCancel
	}
}
