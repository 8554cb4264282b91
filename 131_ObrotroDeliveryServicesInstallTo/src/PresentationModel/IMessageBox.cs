/*
 * Abstracts a message box that returns the button pressed as a MessageBoxResult. It can be shown
 * by invocation through ISyncInvoker, or directly by one of the Show overloads.
 */
using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel
{
    /// <summary>
    /// Message box contract: Invoke shows Data, the Show overloads show their arguments.
    /// </summary>
    public interface IMessageBox : ISyncInvoker
    {
        /// <summary>
        /// Set this before invoking, since that path takes its text and options from Data rather
        /// than from arguments.
        /// </summary>
        MessageBoxData Data { get; set; }
        /// <summary>
        /// Each longer overload adds one setting in turn: caption, buttons, icon, default result,
        /// then options.
        /// </summary>
        MessageBoxResult Show(string messageBoxText);
        MessageBoxResult Show(string messageBoxText, string caption);
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button);
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options);
    }
}
