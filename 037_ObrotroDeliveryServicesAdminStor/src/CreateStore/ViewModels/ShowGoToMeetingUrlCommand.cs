/*
 * Opens a fixed web page through the operating system's default handler when executed, and is
 * always executable.
 */
using System.Diagnostics;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class ShowGoToMeetingUrlCommand : ICommand
    {
        private const string GO_TO_MEETING_URL = @"http://www.gotomeeting.com/fec/ctxs/receiver/g2m";

        public void Execute(object parameter)
        {
            // Process.Start with a URL hands it to the shell, which opens it in the default
            // browser.
            Process.Start(GO_TO_MEETING_URL);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Never raised, since CanExecute always returns true.
        /// </summary>
        public event System.EventHandler CanExecuteChanged;
    }
}
