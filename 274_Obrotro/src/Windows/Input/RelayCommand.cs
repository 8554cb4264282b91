/*
 * Wraps an execute delegate and an optional predicate as a WPF command. When a predicate is given,
 * CanExecuteChanged is re-raised each time CommandManager.RequerySuggested fires.
 */
namespace Obrotro.Windows.Input;

using System;
using System.Diagnostics;
using System.Windows.Input;

public class RelayCommand : ICommand {
    private readonly Action<object> _execute;
    private readonly Predicate<object> _canExecute;
    /// <summary>
    /// Keeps the handler in a field because CommandManager.RequerySuggested holds its subscribers
    /// only weakly. Without this field the delegate could be collected and notifications would
    /// stop.
    /// </summary>
    private readonly EventHandler _requerySuggestedStrongReference;

    public RelayCommand(Action<object> execute)
        : this(execute, null) {
    }

    public RelayCommand(Action<object> execute, Predicate<object> canExecute) {
        if (execute == null) {
            throw new ArgumentNullException("execute");
        }
        _execute = execute;
        if (canExecute != null) {
            _canExecute = canExecute;
            // Only commands with a predicate subscribe, since without one CanExecute is always
            // true.
            _requerySuggestedStrongReference = CommandManagerRequerySuggested;
            CommandManager.RequerySuggested += _requerySuggestedStrongReference;
        }
    }

    public event EventHandler CanExecuteChanged;

    [DebuggerStepThrough]
    public bool CanExecute(object parameter) {
        // A null predicate makes the command always executable.
        return _canExecute == null || _canExecute(parameter);
    }

    public void Execute(object parameter) {
        _execute(parameter);
    }

    private void CommandManagerRequerySuggested(object sender, EventArgs e) {
        OnCanExecuteChanged();
    }

    private void OnCanExecuteChanged() {
        var handler = CanExecuteChanged;
        if (handler != null) {
            handler(this, EventArgs.Empty);
        }
    }
}
