/*
 * Wraps an execute delegate and an optional predicate as a WPF command. CanExecuteChanged fires
 * only when a caller invokes Update, never on its own.
 */
namespace Obrotro.Windows.Input;

using System;
using System.Diagnostics;
using System.Windows.Input;

public sealed class DelegateCommand : ICommand {
    private readonly Action<object> _execute;
    private readonly Predicate<object> _canExecute;

    public DelegateCommand(Action<object> execute)
        : this(execute, null) {
    }

    public DelegateCommand(Action<object> execute, Predicate<object> canExecute) {
        // Rejecting null here lets Execute call the delegate without a check.
        if (execute == null) {
            throw new ArgumentNullException("execute");
        }
        _execute = execute;
        _canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged;

    public void Update() {
        OnCanExecuteChanged();
    }

    [DebuggerStepThrough]
    public bool CanExecute(object parameter) {
        // A null predicate makes the command always executable.
        return _canExecute == null || _canExecute(parameter);
    }

    public void Execute(object parameter) {
        _execute(parameter);
    }

    private void OnCanExecuteChanged() {
        // Copying the event to a local avoids a race where the last handler unsubscribes between
        // the null check and the call.
        var handler = CanExecuteChanged;
        if (handler != null) {
            handler(this, EventArgs.Empty);
        }
    }
}
