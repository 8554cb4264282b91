using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    public abstract class WizardPageViewModelBase : IWizardViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The starting states are HasAllData, CanGoBack, ShowBack and CanCancel true; CanFinish,
        /// CanCreate and IsValid false.
        /// </summary>
        private bool hasAllData = true;
        private bool canFinish;
        private bool canGoBack = true;
        private bool canCreate;
        private bool showBack = true;
        private bool canCancel = true;
        private bool isValid = false;
        private string invalidReason;
        private int wizardPageForwardStepSize;
        private int wizardPageBackwardStepSize;
        private bool isBusy;
        /// <summary>
        /// These fields hold the button flags from the moment IsBusy turned true. They are only
        /// meaningful while busy and are read back when busy ends.
        /// </summary>
        private bool cachedHasAllData, cachedCanGoBack, cachedCanCancel, cachedCanFinish, cachedCanCreate;
        private bool isCurrentPage;
        private bool isCompletedPage;

        protected WizardPageViewModelBase()
        {
            // The backward step is left at its default of 0. Only code in this assembly can change
            // it, because its setter is internal.
            this.WizardPageForwardStepSize = 1;
        }

        #region IWizardViewModel Members

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the user has completed the wizard (for instance clicks an OK button).
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Raised when the user has encountered an error when completing/creating the wizard.
        /// </summary>
        public event EventHandler<WizardErrorEventArgs> Errored;

        /// <summary>
        /// Gets or sets whether we have all the data necessary to continue with the wizard.
        /// </summary>
        public bool HasAllData
        {
            get
            {
                return this.hasAllData;
            }

            protected set
            {
                // Like every setter here, this raises PropertyChanged only when the value actually
                // changes. Assigning the same value again is silent.
                if (this.hasAllData != value)
                {
                    this.hasAllData = value;
                    this.OnPropertyChanged("HasAllData");
                }
            }
        }

        /// <summary>
        /// Implementation of a flag to indicate if the page has valid data (true) or not.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this.isValid;
            }

            protected set
            {
                if (this.isValid != value)
                {
                    this.isValid = value;
                    this.OnPropertyChanged("IsValid");
                }
            }
        }
        
        /// <summary>
        /// Displays the reason why the data is invalid (should the data be invalid).
        /// </summary>
        public string InvalidReason
        {
            get
            {
                return this.invalidReason;
            }

            protected set
            {
                // String inequality compares contents here. A change between null and an empty
                // string still counts as a change and is notified.
                if (this.invalidReason != value)
                {
                    this.invalidReason = value;
                    this.OnPropertyChanged("InvalidReason");
                }
            }
        }

        /// <summary>
        /// Gets or sets how many pages forward the current page step on a MoveNext action.
        /// Default is 1. 
        /// </summary>
        /// <value>The size of the wizard page forward step.</value>
        public int WizardPageForwardStepSize
        {
            get
            {
                return this.wizardPageForwardStepSize;
            }

            protected set
            {
                if (this.wizardPageForwardStepSize != value)
                {
                    this.wizardPageForwardStepSize = value;
                    this.OnPropertyChanged("WizardPageForwardStepSize");
                }
            }
        }

        /// <summary>
        /// Gets or sets how many pages the current page step on a MoveBack (previous) action.
        /// </summary>
        /// <value>The size of the wizard page backward step.</value>
        public int WizardPageBackwardStepSize
        {
            get
            {
                return this.wizardPageBackwardStepSize;
            }

            // Only this assembly can set the backward step, unlike the forward step, which derived
            // pages set.
            internal set
            {
                if (this.wizardPageBackwardStepSize != value)
                {
                    this.wizardPageBackwardStepSize = value;
                    this.OnPropertyChanged("WizardPageBackwardStepSize");
                }
            }
        }
        
        /// <summary>
        /// Gets or sets whether we can go back from this wizard page.
        /// </summary>
        public bool CanGoBack
        {
            get
            {
                return this.canGoBack;
            }

            protected internal set
            {
                if (this.canGoBack != value)
                {
                    this.canGoBack = value;
                    this.OnPropertyChanged("CanGoBack");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the Back button is visible.
        /// </summary>
        public bool ShowBack
        {
            get
            {
                return this.showBack;
            }

            protected internal set
            {
                if (this.showBack != value)
                {
                    this.showBack = value;
                    this.OnPropertyChanged("ShowBack");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether we can cancel this wizard page.
        /// </summary>
        public bool CanCancel
        {
            get
            {
                return this.canCancel;
            }

            protected internal set
            {
                if (this.canCancel != value)
                {
                    this.canCancel = value;
                    this.OnPropertyChanged("CanCancel");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether we can finish this wizard page.
        /// </summary>
        public bool CanFinish
        {
            get
            {
                return this.canFinish;
            }

            protected internal set
            {
                if (this.canFinish != value)
                {
                    this.canFinish = value;
                    this.OnPropertyChanged("CanFinish");
                }
            }
        }

        public bool CanCreate
        {
            get
            {
                return this.canCreate;
            }

            protected internal set
            {
                if (this.canCreate != value)
                {
                    this.canCreate = value;
                    this.OnPropertyChanged("CanCreate");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="WizardPageViewModelBase"/> is busy.
        /// </summary>
        /// <value><c>true</c> if busy; otherwise, <c>false</c>.</value>
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }
            set
            {
                // This guard keeps the cache intact. Setting IsBusy to true twice in a row does
                // not run SetBusyButtonStates again, which would otherwise cache the
                // already-cleared false values.
                if (this.isBusy != value)
                {
                    // The field must be assigned before SetBusyButtonStates runs, because that
                    // method reads IsBusy to pick the branch. The button flags raise their
                    // notifications before the IsBusy notification does.
                    this.isBusy = value;
                    SetBusyButtonStates();
                    this.OnPropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is current.
        /// </summary>
        /// <value><c>true</c> if this instance is current; otherwise, <c>false</c>.</value>
        public bool IsCurrentPage
        {
            get { return this.isCurrentPage; }
            set
            {
                if (this.isCurrentPage != value)
                {
                    this.isCurrentPage = value;
                    OnPropertyChanged("IsCurrentPage");
                }
                

            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this page has been completed.
        /// </summary>
        public bool IsCompletedPage
        {
            get { return this.isCompletedPage; }
            set
            {
                if (this.isCompletedPage != value)
                {
                    this.isCompletedPage = value;
                    OnPropertyChanged("IsCompletedPage");
                }
            }
        }

        /// <summary>
        /// Gets the display name for the control name in the wizard link panel. Must be localized!
        /// </summary>
        /// <value>The name of the display.</value>
        [Localizable(true)]
        public abstract string DisplayName { get; }




        /// <summary>
        /// The default does nothing; pages override it to recompute IsValid, InvalidReason or
        /// HasAllData.
        /// </summary>
        public virtual void UpdateIsValidFlags()
        {

        }



        #endregion

        /// <summary>
        /// Called right before the page is shown.
        /// </summary>
        public abstract void OnShow();

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged([Localizable(false)]string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot cause a null dereference. The same
            // pattern is used by RaiseCompleted and RaiseError.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the completed event.
        /// </summary>
        protected void RaiseCompleted()
        {
            EventHandler completed = this.Completed;
            if (completed != null)
                completed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the errored event.
        /// </summary>
        protected void RaiseError(WizardErrorEventArgs args)
        {
            EventHandler<WizardErrorEventArgs> errored = this.Errored;
            if (errored != null)
                errored(this, args);
        }

        /// <summary>
        /// Sets the button states according to the busy state.
        /// </summary>
        private void SetBusyButtonStates()
        {
            // Five flags are cached and then cleared, so a busy page offers no Cancel, Create,
            // Finish, Back or Next. ShowBack is not cached and keeps its value, so the Back button
            // stays visible but disabled.
            if (this.IsBusy)
            {
                this.cachedCanCancel = this.CanCancel;
                this.cachedCanCreate = this.CanCreate;
                this.cachedCanFinish = this.CanFinish;
                this.cachedCanGoBack = this.CanGoBack;
                this.cachedHasAllData = this.HasAllData;

                this.CanCancel = false;
                this.CanCreate = false;
                this.CanFinish = false;
                this.CanGoBack = false;
                this.HasAllData = false;
            }
            else
            {
                // The flags get back the values they had when busy began. Any value a derived page
                // assigns to these five flags while busy is replaced at this point. Set them after
                // IsBusy goes false if they must reflect work done while busy.
                this.CanCancel = this.cachedCanCancel;
                this.CanCreate = this.cachedCanCreate;
                this.CanFinish = this.cachedCanFinish;
                this.CanGoBack = this.cachedCanGoBack;
                this.HasAllData = this.cachedHasAllData;
            }
        }

        #region Dispose pattern

        /// <summary>
        /// Gets a value indicating if the object has been disposed.
        /// </summary>
        public bool Disposed { get; private set; }

        /// <summary>
        /// Disposes our state.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Once Dispose has run, the finalizer is suppressed, so Dispose(bool) runs once per
            // explicit dispose rather than again on collection.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overrides should call this base method so that Disposed becomes true. disposing is false
        /// only when this is called from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            this.Disposed = true;
        }

        /// <summary>
        /// <para>Automatically calls Dispose(false) when the in-memory object
        /// is no longer required by the process.</para>
        /// 
        /// <para>Don't call this Dispose yourself!
        /// Implement Dispose(bool disposing) instead!</para>
        /// </summary>
        ~WizardPageViewModelBase()
        {
            // This runs on the finalizer thread, and only when Dispose was never called.
            Dispose(false);
        }

        #endregion
    }

}
