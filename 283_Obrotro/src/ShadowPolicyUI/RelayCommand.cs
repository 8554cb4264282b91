/*
 * Adapts an action delegate and an optional predicate into a WPF ICommand, with enablement
 * re-queried through CommandManager.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Obrotro.ShadowPolicyUI
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // A missing predicate leaves the command enabled for every parameter.
            return this._canExecute == null || this._canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers hook CommandManager.RequerySuggested, so WPF decides when CanExecute is
            // re-evaluated; this class never raises the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // Runs the action without checking CanExecute first.
            _execute(parameter);
        }
    }
}
