/*
 * A base ICommand tied to one view model. Every property change on that view model, whatever its
 * name, raises CanExecuteChanged, so bound controls query CanExecute again.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Presentation.Commands
{
    public abstract class CommandBase<TViewModel> : ICommand where TViewModel : INotifyPropertyChanged
    {
        protected CommandBase(TViewModel viewModel)
        {
            this.ViewModel = viewModel;
            // The subscription is made once here, and the class has no code that removes it.
            this.ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        public TViewModel ViewModel { get; private set; }
        
        public abstract bool CanExecute(Object parameter);

        public abstract void Execute(Object parameter);

        private void OnViewModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Skips raising the event when no handlers are attached.
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
