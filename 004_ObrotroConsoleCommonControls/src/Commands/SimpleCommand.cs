/*
 * Wraps a parameterless action as an ICommand whose availability is a settable flag rather than a
 * computed check. Setting CanExecute to a new value calls OnPropertyChanged for the property and
 * then raises CanExecuteChanged, so both property bindings and command sources are told of the
 * change. Both ICommand members ignore their parameter.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Windows.Input;
using Obrotro.Console.Common;

namespace Obrotro.Console.CommonControls.Commands
{
    /// <summary>
    /// Command that can be bound to viewModels
    /// </summary>
    public class SimpleCommand : ModelBase, ICommand
    {
        private readonly Action _execute;
        /// <summary>
        /// Starts true, so a new command can run until CanExecute is set to false.
        /// </summary>
        private bool _canExecute = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleCommand" /> class. 
        /// </summary>
        /// <param name="execute">The execute.</param>
        public SimpleCommand(Action execute)
        {
            // A null action is rejected here, so Execute never has to check it.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
        }

        [SuppressMessage("Microsoft.Maintainability",
            "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "CanExecute",
            Justification = "The name suits the purpose.")]
        public bool CanExecute
        {
            get { return _canExecute; }

            set
            {
                // Assigning the current value returns early, so no notifications are raised.
                if (_canExecute == value)
                {
                    return;
                }

                _canExecute = value;
                OnPropertyChanged(() => CanExecute);
                OnCanExecuteChanged();
            }
        }

        #region ICommand Members

        public void Execute()
        {
            // Runs the action whatever the flag holds, because the flag only informs command
            // sources.
            _execute();
        }

        [DebuggerStepThrough]
        bool ICommand.CanExecute(object parameter)
        {
            return _canExecute;
        }

        public event EventHandler CanExecuteChanged;

        void ICommand.Execute(object parameter)
        {
            Execute();
        }

        #endregion

        private void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
