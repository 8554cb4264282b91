/*
 * Shows modal message boxes through a chain of Show overloads. Each overload fills in defaults
 * (empty heading title, empty OK text, the resource Cancel label, null snap-in) and forwards to
 * the eight-parameter overload. That overload fills the dialog host's view model and displays it.
 * The error and warning helpers log first and then show an OK-only box. With a snap-in, the dialog
 * is shown through that snap-in's console, otherwise directly. The Windows Forms result is then
 * reduced to OK, Cancel or None.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Microsoft.ManagementConsole;

using Logger = Obrotro.DeliveryServices.Admin.Utils.Logging.Logger;
using Obrotro.DeliveryServices.Admin.Exceptions;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
    public class MessageBoxProvider : IMessageBoxProvider
    {
        public void Show(string message)
        {
            // A null snap-in makes ShowDialog call the form's own ShowDialog instead of going
            // through a console.
            Show(message, null);
        }

        public void Show(string message, NamespaceSnapInBase snapIn)
        {
            Logger.TraceInfo("Showing info message box: " + message);
            // Info boxes have no heading title and only an OK button. The empty OK text keeps the
            // view model's default OK label, and the result is discarded.
            Show(string.Empty, message, Resources.DefaultDialogTitle,
                CustomMessageBoxButton.OK, string.Empty, CustomMessageBoxIcon.Info, snapIn);
        }

        public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon)
        {
            return Show(message, windowTitle, button, icon, null);
        }

        public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
        {
            // Passing an empty okText leaves the view model's existing OK label in place, because
            // the full overload skips null or empty text.
            return Show(message, windowTitle, button, string.Empty, icon, snapIn);
        }

        public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, string okText, CustomMessageBoxIcon icon)
        {
            // Unlike the overloads that take a title, this one passes an empty heading title and
            // the message as the callee's second argument.
            return Show(string.Empty, message, windowTitle, button, okText, icon, null);
        }

        public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, string okText, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
        {
            return Show(string.Empty, message, windowTitle, button, okText, icon, snapIn);
        }        

        public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon)
        {
            return Show(title, message, windowTitle, button, string.Empty, icon, null);
        }

        public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
        {
            return Show(title, message, windowTitle, button, string.Empty, icon, snapIn);
        }

        public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button, string okText, CustomMessageBoxIcon icon)
        {
            return Show(title, message, windowTitle, button, okText, icon, null);
        }

        public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button,
            string okText, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
        {
            // Every overload without an explicit cancelText ends here, so the Cancel label comes
            // from the resource text.
            return Show(title, message, windowTitle, button, okText, Resources.OkCancelViewModel_OkCancelViewModel_Cancel, icon, snapIn);
        }

        public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button,
            string okText, string cancelText, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
        {
            // The using block disposes the host once ShowDialog returns, so the result is taken
            // before disposal and the view model must not be used afterwards.
            using (var dialog = new MMCDialogHost<CustomMessageBoxControl, CustomMessageBoxViewModel>())
            {
                dialog.ViewModel.Title = title;
                dialog.ViewModel.Message = message;
                dialog.ViewModel.WindowTitle = windowTitle;
                // Button visibility is set here; the OK and Cancel labels below only change the
                // text, not which buttons appear.
                SetViewModelButtons(button, dialog.ViewModel);
                // A null or empty okText keeps whatever OK label the view model already has.
                if (!string.IsNullOrEmpty(okText))
                {
                    dialog.ViewModel.OkText = okText;
                }
                if (!string.IsNullOrEmpty(cancelText))
                {
                    dialog.ViewModel.CancelText = cancelText;
                }
                dialog.ViewModel.Icon = icon;
                // Blocks until the user closes the dialog, then returns the mapped result.
                return ShowDialog(snapIn, dialog);
            }
        }

        public void ShowError(string message, Exception exception)
        {
            ShowError(message, exception, null);
        }

        public void ShowError(string message, Exception exception, NamespaceSnapInBase snapIn)
        {
            // The exception is logged with the caller's message before anything is shown, so the
            // log keeps full detail whatever text the user sees.
            Logger.LogException(exception, message);

            // For a DeliveryServicesAdminException the user sees its own Message. Any other
            // exception, or a null exception, shows the caller's message.
            string userMessage = GetUserMessage(message,exception);
            Logger.TraceInfo("Showing error message box: " + userMessage);
            // This overload passes no okText, so the default OK label is used.
            Show(string.Empty, userMessage, Resources.DefaultDialogTitle,
                CustomMessageBoxButton.OK, CustomMessageBoxIcon.Error, snapIn);
        }

        private static string GetUserMessage(string message, Exception e)
        {
            if (e is DeliveryServicesAdminException)
            {
                return e.Message;
            }

            return message;
        }

        public void ShowWarning(string message)
        {
            ShowWarning(message, null);
        }

        public void ShowWarning(string message, NamespaceSnapInBase snapIn)
        {
            Logger.TraceInfo("Showing warning message box: " + message);
            Show(string.Empty, message, Resources.DefaultDialogTitle,
                CustomMessageBoxButton.OK, CustomMessageBoxIcon.Warning, snapIn);
        }

        /// <summary>
        /// Only OKCancel shows the Cancel button; every other value, including ones not listed
        /// here, gives an OK-only box.
        /// </summary>
        private void SetViewModelButtons(CustomMessageBoxButton button, CustomMessageBoxViewModel viewModel)
        {
            switch (button)
            {
                case CustomMessageBoxButton.OKCancel:
                    {
                        viewModel.OkButtonVisibility = System.Windows.Visibility.Visible;
                        viewModel.CancelButtonVisibility = System.Windows.Visibility.Visible;
                        break;
                    }

                default:
                    {
                        viewModel.OkButtonVisibility = System.Windows.Visibility.Visible;
                        viewModel.CancelButtonVisibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
            }
        }

        private static CustomMessageBoxResult ShowDialog(NamespaceSnapInBase snapIn, System.Windows.Forms.Form dialog)
        {
            System.Windows.Forms.DialogResult result;
            if (snapIn == null)
            {
                result = dialog.ShowDialog();
            }
            else
            {
                // Going through the snap-in's console lets the console show the dialog rather than
                // the form showing itself.
                result = snapIn.Console.ShowDialog(dialog);
            }
            return CustomMessageBoxResultFromDialogResult(result);
        }

        /// <summary>
        /// Example: a dialog closed with Yes or Abort maps to None, since only OK and Cancel have
        /// their own result.
        /// </summary>
        private static CustomMessageBoxResult CustomMessageBoxResultFromDialogResult(System.Windows.Forms.DialogResult result)
        {
            switch (result)
            {
                case System.Windows.Forms.DialogResult.OK:
                    return CustomMessageBoxResult.OK;
                case System.Windows.Forms.DialogResult.Cancel:
                    return CustomMessageBoxResult.Cancel;
                default:
                    return CustomMessageBoxResult.None;
            }
        }
    }
}
