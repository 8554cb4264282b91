/*
 * A WPF command that puts the string given at construction on the clipboard. It can always execute
 * and never raises CanExecuteChanged, so bound controls stay enabled.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Utils.Commands
{
    public class CopyCommand : ICommand
    {
        private readonly string copyString;

        public CopyCommand(string copyString)
        {
            this.copyString = copyString;
        }

        public void Execute(object parameter)
        {
            Clipboard.SetText(this.copyString);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
