namespace Obrotro.Windows.Input
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Input;

    /// <summary>
    /// Implementation of ICommand purely for binding. In general, using a RelayCommand
    /// is better for MVVM because it eliminates code-behind, but in cases where the appropriate
    /// amount of code to duplicate outweighs the downsides of code-behind, this is a viable 
    /// option.
    /// 
    /// This class supports INotifyPropertyChanged for CanExecute.
    /// </summary>
    public sealed class SimpleCommand : ICommand, INotifyPropertyChanged
    {
        private readonly Action _execute;
        /// <summary>
        /// Commands start out enabled.
        /// </summary>
        private bool _canExecute = true;

        public SimpleCommand(Action execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this._execute = execute;
        }

        public bool CanExecute
        {
            get { return this._canExecute; }
            set
            {
                // Assigning the same value raises no events.
                if (this._canExecute == value)
                {
                    return;
                }

                this._canExecute = value;
                // Both events are raised: PropertyChanged serves bindings to this property, and
                // CanExecuteChanged serves ICommand consumers such as buttons.
                this.OnPropertyChanged("CanExecute");
                this.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// For binding, while ICommand.Execute is required to implement that interface.
        /// </summary>
        public void Execute()
        {
            // Runs the action whatever the current CanExecute value is.
            this._execute();
        }

        #region ICommand Members

        /// <summary>
        /// Note that for simplicity in the demonstration, this has no parameters.
        /// Actual ICommand implementations normally have a strongly-typed object.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        bool ICommand.CanExecute(object parameter)
        {
            // The parameter is ignored. Only the CanExecute property decides.
            return this._canExecute;
        }

        public event EventHandler CanExecuteChanged;

        void ICommand.Execute(object parameter)
        {
            this.Execute();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var eh = this.PropertyChanged;

            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnCanExecuteChanged()
        {
            var eh = this.CanExecuteChanged;

            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
