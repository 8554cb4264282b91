/*
 * Abstracts showing message boxes to the user. Every form comes in a pair, one of which also takes
 * a management-console NamespaceSnapInBase. The richer overloads return a CustomMessageBoxResult
 * for the caller to inspect.
 */
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
	public interface IMessageBoxProvider
	{
		/// <summary>
		/// Simplest form: only the message text, and nothing is returned.
		/// </summary>
		void Show(string message);

		void Show(string message, NamespaceSnapInBase snapIn);

		CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon);

		CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn);

		/// <summary>
		/// okText lets the caller supply text for the OK button.
		/// </summary>
		CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, string okText, CustomMessageBoxIcon icon);

		CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, string okText, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn);

		/// <summary>
		/// Adds a title argument that is separate from windowTitle.
		/// </summary>
		CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon);
		
		CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn);

		CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button, string okText, CustomMessageBoxIcon icon);

		CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button, string okText, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn);

		/// <summary>
		/// Reports a failure message together with the exception that caused it.
		/// </summary>
		void ShowError(string message, System.Exception exception);

		void ShowError(string message, System.Exception exception, NamespaceSnapInBase snapIn);

		/// <summary>
		/// Warnings take only the message, and no result is returned.
		/// </summary>
		void ShowWarning(string message);

		void ShowWarning(string message, NamespaceSnapInBase snapIn);
	}
}
