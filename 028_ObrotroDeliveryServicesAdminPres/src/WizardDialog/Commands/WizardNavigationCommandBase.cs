/*
 * Shared base for the wizard's navigation buttons: a WPF command that also exposes a bindable
 * Visibility. Assigning CurrentViewModel lets the subclass recompute Visibility, raises
 * CanExecuteChanged, and subscribes to the page so that any later property change queries
 * CanExecute again. Execute raises OnExecuted, which subclasses call after changing the parent
 * dialog's WizardStep.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

using Microsoft.Practices.Composite.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    public abstract class WizardNavigationCommandBase : ICommand, INotifyPropertyChanged
    {
        private IWizardViewModel currentViewModel;

        private Visibility visibility;

        protected WizardNavigationCommandBase(WizardDialogViewModel parent)
        {
            this.WizardDialogViewModel = parent;
        }

        public event EventHandler CanExecuteChanged;

        public event EventHandler OnExecuted;

        public event PropertyChangedEventHandler PropertyChanged;

        #region public properies

        public IWizardViewModel CurrentViewModel
        {
            get
            {
                return this.currentViewModel;
            }

            set
            {
                // Unhooking the old page stops its changes from querying this command again once
                // it has been replaced.
                if (this.currentViewModel != null)
                {
                    this.currentViewModel.PropertyChanged -= this.CurrentViewModelPropertyChanged;
                }

                this.currentViewModel = value;
                // Subclass UpdateProperties implementations read CurrentViewModel's members, so
                // this call runs after the field is set. Visibility is recomputed only here, not
                // on later property changes of the page.
                this.UpdateProperties();
                this.RaiseCanExecuteChanged();

                if (this.currentViewModel != null)
                {
                    this.currentViewModel.PropertyChanged += this.CurrentViewModelPropertyChanged;
                }
            }
        }

        public Visibility Visibility
        {
            get
            {
                return this.visibility;
            }

            set
            {
                // Notifies only on an actual change, so assigning the same value again raises
                // nothing.
                if (this.visibility != value)
                {
                    this.visibility = value;
                    this.RaisePropertyChanged("Visibility");
                }
            }
        }
        #endregion
        public virtual void Execute(object parameter)
        {
            this.RaiseOnExecuted();
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        protected void RaiseCanExecuteChanged()
        {
            // Copying the delegate to a local before the null check keeps a handler removed on
            // another thread from causing a call on null.
            EventHandler eh = this.CanExecuteChanged;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }
        protected void RaiseOnExecuted()
        {
            EventHandler eh = this.OnExecuted;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        protected void RaisePropertyChanged([Localizable(false)] string propertyName)
        {
            PropertyChangedEventHandler eh = this.PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The parent dialog whose WizardStep the subclasses move; the constructor sets it.
        /// </summary>
        protected WizardDialogViewModel WizardDialogViewModel { get; set; }

        protected abstract void UpdateProperties();

        /// <summary>
        /// Any property change on the page, whatever its name, queries CanExecute again.
        /// </summary>
        private void CurrentViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RaiseCanExecuteChanged();
        }
    }
}
