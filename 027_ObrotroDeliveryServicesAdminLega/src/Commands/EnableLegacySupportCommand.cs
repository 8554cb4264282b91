/*
 * Implements an ICommand that casts its command parameter to a boolean and passes it to the view
 * model's UpdatePnaStores. CanExecute always returns true. CanExecuteChanged keeps its handler
 * list in a lock-free way, and nothing in this class raises that event.
 */
using Obrotro.DeliveryServices.Admin.LegacySupportViewExtension.Dialogs;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.LegacySupportViewExtension.Commands
{

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class EnableLegacySupportCommand : ICommand
    {
        #region private variables
        private EventHandler _canExecuteChanged;
        #endregion

        public EnableLegacySupportCommand(EnableLegacySupportViewModel enableLegacySupportViewModel)
        {
            // No null check is made here, so a null view model only fails when Execute runs.
            EnableLegacySupportViewModel = enableLegacySupportViewModel;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                EventHandler observedHandlers;
                EventHandler canExecuteChanged = _canExecuteChanged;
                // Combine returns a new delegate, and CompareExchange stores it only if the field
                // still holds the observed list; if another thread changed it first, the loop
                // retries with that thread's value so no subscription is lost.
                do
                {
                    observedHandlers = canExecuteChanged;
                    EventHandler updatedHandlers = (EventHandler)Delegate.Combine(observedHandlers, value);
                    canExecuteChanged = System.Threading.Interlocked.CompareExchange(ref _canExecuteChanged, updatedHandlers, observedHandlers);
                }
                while (canExecuteChanged != observedHandlers);
            }
            remove
            {
                EventHandler observedHandlers;
                EventHandler canExecuteChanged = _canExecuteChanged;
                do
                {
                    observedHandlers = canExecuteChanged;
                    EventHandler updatedHandlers = (EventHandler)Delegate.Remove(observedHandlers, value);
                    canExecuteChanged = System.Threading.Interlocked.CompareExchange(ref _canExecuteChanged, updatedHandlers, observedHandlers);
                }
                while (canExecuteChanged != observedHandlers);
            }
        }

        protected EnableLegacySupportViewModel EnableLegacySupportViewModel
        {
            get;
            set;
        }

        public void Execute(object parameter)
        {
            // A null parameter or a non-boolean parameter makes this unboxing cast throw.
            bool legacySupport = (bool) parameter;
            EnableLegacySupportViewModel.UpdatePnaStores(legacySupport);            

        }

        public bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
