using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Obrotro.Windows.Input
{
    /// <summary>
    /// Provides a mechanism to instantiate a command instance against which event
    /// handlers can be registered.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        /// <summary>
        /// The handler is kept in a field because CommandManager.RequerySuggested holds its
        /// subscribers weakly. Without this strong reference the delegate could be collected and
        /// CanExecuteChanged would stop firing.
        /// </summary>
        private readonly EventHandler _requerySuggestedStrongReference;

        /// <summary>
        /// Constructs a command that can always be executed.
        /// </summary>
        /// <param name="execute">The method to invoke when the command is executed.</param>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }
        
        /// <summary>
        /// Constructs a command instance against which event handlers can be registered.
        /// </summary>
        /// <param name="execute">Invoked when the command is executed.</param>
        /// <param name="canExecute">Indicates whether the command can execute.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;

            // Commands without a predicate never subscribe, because their CanExecute is constant
            // true and there is nothing to requery.
            if (canExecute != null)
            {
                _canExecute = canExecute;
                _requerySuggestedStrongReference = CommandManagerRequerySuggested;
                CommandManager.RequerySuggested += _requerySuggestedStrongReference;
            }
        }

        #region ICommand Members

        /// <summary>
        /// Determines whether the execution of this command is allowed.
        /// </summary>
        /// <param name="parameter">The parameter for the command. This can be null.</param>
        /// <returns><c>true</c> if this command can be executed; <c>false</c>, otherwise.</returns>
        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Broadcasts <see cref="EventArgs.Empty"/> on this command.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Invokes execute on this command.
        /// </summary>
        /// <param name="parameter">The parameter for the command. This can be null.</param>
        public void Execute(object parameter)
        {
            _execute(parameter);
        }
        #endregion

        private void CommandManagerRequerySuggested(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Copying the delegate to a local first prevents a race in which the last subscriber
        /// detaches between the null check and the call.
        /// </summary>
        private void OnCanExecuteChanged()
        {
            EventHandler canExecuteChanged = CanExecuteChanged;
            if (canExecuteChanged != null) 
            {
                canExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
