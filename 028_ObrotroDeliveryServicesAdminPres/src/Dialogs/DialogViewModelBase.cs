namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs
{
    #region Using Directives
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Obrotro.Console.CommonControls.DazzleResources;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Properties;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Microsoft.Practices.Composite.Presentation.Commands;
    #endregion Using Directives

    /// <summary>
    /// A base class for dialog view models.
    /// This base class supports cancel and OK buttons with custom text, visibility and enabled attributes.
    /// Optionally set the information text, and the IsValid and InvalidReason attributes to validate the input when the OK button has been clicked.
    /// </summary>
    public abstract class DialogViewModelBase : IOkCancelDialogViewModel
    {
        /// <summary>
        /// Raised on the UI thread, after the OK click, when validation fails with a reason or
        /// throws. It is not raised when input is invalid and no reason is given.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public event Action ValidationError;

        private bool busy;

        private bool valid;

        private string invalidReason;

        private string infoMessageText;

        private Icon infoMessageIcon;

        private string okText;

        private Visibility okButtonVisibility;

        private bool okButtonEnabled;

        private string cancelText;

        private Visibility cancelButtonVisibility;

        private bool cancelButtonEnabled;

        private IMmcDialogView view;

        /// <summary>
        /// Only Close sets this, and nothing clears it. Once Close has run, the Closing guard no
        /// longer blocks a close while busy.
        /// </summary>
        private bool isClosing;

        /// <summary>
        /// Set while a background save runs, so another OK click does not start a second save.
        /// </summary>
        private bool isSaving;

        private string windowTitle;

        private string title;

        private string description;

        #region Constructors

        /// <summary>
        /// The defaults go through the property setters, so each one raises PropertyChanged.
        /// Derived constructors run afterwards and can override them, as
        /// CheckBoxListMessageBoxViewModel does with OkButtonEnabled.
        /// </summary>
        protected DialogViewModelBase(IMessageBoxProvider messageBoxProvider)
        {
            OkCommand = new DelegateCommand<object>(OkClick);
            CancelCommand = new DelegateCommand<object>(CancelClicked);

            OkText = Presentation.Properties.Resources.OkCancelViewModel_OkCancelViewModel_OK;
            OkButtonVisibility = Visibility.Visible;
            OkButtonEnabled = true;
            CancelText = Presentation.Properties.Resources.OkCancelViewModel_OkCancelViewModel_Cancel;
            CancelButtonVisibility = Visibility.Visible;
            CancelButtonEnabled = true;

            // The provider may be null, because the parameterless message box and designer view
            // models pass null.
            MessageBoxProvider = messageBoxProvider;
        }

        #endregion Constructors

        #region Properties

        protected IMessageBoxProvider MessageBoxProvider { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// A sealed interface to raise the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Property Name.</param>
        protected void InvokePropertyChanged([Localizable(false)] string propertyName)
        {
            // The handler is copied to a local so that an unsubscribe on another thread, between
            // the null check and the call, cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Busy

        /// <summary>
        /// Gets or sets the flag that determines whether the dialog is busy.
        /// </summary>
        public bool IsBusy 
        {
            get { return this.busy; }
            protected set
            {
                // Only a real change raises IsBusy and touches the cursor, so setting the same
                // value again does nothing.
                if (this.busy != value)
                {
                    this.busy = value;
                    this.InvokePropertyChanged("IsBusy");
                    UpdateWaitCursor();
                }
            }
        }

        /// <summary>
        /// Updates the wait cursor for the dialog and the wrapping MMC dialog.
        /// </summary>
        private void UpdateWaitCursor()
        {
            // This sets the Windows Forms cursor, which covers the wrapping MMC dialog as well as
            // this one.
            System.Windows.Forms.Cursor.Current =
                this.IsBusy ?
                System.Windows.Forms.Cursors.WaitCursor :
                System.Windows.Forms.Cursors.Default;
        }

        #endregion Busy

        #region Info Message

        /// <summary>
        /// Gets a value indicating whether the dialog has an information message.
        /// This is set when the information message is set to a non-empty string.
        /// </summary>
        public bool HasInfoMessage { get; private set; }

        /// <summary>
        /// Gets or sets the information message, which will appear at the top of the dialog.
        /// An empty string is permitted (which would display only the icon).
        /// </summary>
        public string InfoMessageText
        {
            get
            {
                return this.infoMessageText;
            }
            set
            {
                // The comparison uses the untrimmed value but the trimmed value is stored. Setting
                // " a " after "a" stores "a" again and raises both notifications. The value must
                // not be null, since Trim is called on it.
                if (this.infoMessageText != value)
                {
                    this.infoMessageText = value.Trim();
                    // Whitespace-only text trims to empty, so "   " gives HasInfoMessage false.
                    this.HasInfoMessage = !string.IsNullOrEmpty(this.infoMessageText);
                    this.InvokePropertyChanged("HasInfoMessage");
                    this.InvokePropertyChanged("InfoMessageText");
                }
            }
        }

        /// <summary>
        /// Gets or sets the information icon.
        /// </summary>
        public Icon InfoMessageIcon
        {
            get
            {
                return this.infoMessageIcon;
            }
            set
            {
                if (this.infoMessageIcon != value)
                {
                    this.infoMessageIcon = value;
                    this.InvokePropertyChanged("InfoMessageIcon");
                }
            }
        }

        #endregion Info Message

        #region Validation

        /// <summary>
        /// Gets or sets a flag indicating whether the user input on the dialog is valid.
        /// </summary>
        protected internal bool IsValid
        {
            // Starts false. CheckIsValid resets it to false before each ValidateInternal call, so
            // a derived check must set it true on every pass.
            get
            {
                return this.valid;
            }
            set
            {
                if (this.valid != value)
                {
                    this.valid = value;
                    this.InvokePropertyChanged("IsValid");
                }
            }
        }

        /// <summary>
        /// Gets or sets a text property set when input is invalid, to inform the user of the reason.
        /// </summary>
        protected internal string InvalidReason
        {
            get
            {
                return this.invalidReason;
            }
            set
            {
                if (this.invalidReason != value)
                {
                    this.invalidReason = value;
                    this.InvokePropertyChanged("InvalidReason");
                }
            }
        }

        #endregion Validation

        #region Window

        /// <summary>
        /// This property should be set by the window when loaded.
        /// </summary>
        public Window Window
        {
            // When this is set, Close closes this window as well as View.
            get;
            set;
        }
        #endregion Window

        #region OK Button

        /// <summary>
        /// Gets or sets the text for the OK button.  Default is "OK".
        /// </summary>
        public string OkText
        {
            get { return this.okText; }
            set
            {
                // While the current text is null or empty, the value is always stored and
                // announced, even when equal. Otherwise a culture-sensitive comparison decides.
                // The constructor's first assignment therefore always raises OkText.
                if (string.IsNullOrEmpty(this.okText) ||
                    !this.okText.Equals(value, StringComparison.CurrentCulture))
                {
                    this.okText = value;
                    this.InvokePropertyChanged("OkText");
                }
            }
        }

        /// <summary>
        /// The ok button command.
        /// </summary>
        public ICommand OkCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Visibility for the OK button.
        /// </summary>
        public Visibility OkButtonVisibility
        {
            get { return this.okButtonVisibility; }
            set
            {
                if (this.okButtonVisibility != value)
                {
                    this.okButtonVisibility = value;
                    this.InvokePropertyChanged("OkButtonVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether the OK button is enabled.
        /// </summary>
        public bool OkButtonEnabled
        {
            get { return this.okButtonEnabled; }
            set
            {
                if (this.okButtonEnabled != value)
                {
                    this.okButtonEnabled = value;
                    this.InvokePropertyChanged("OkButtonEnabled");
                }
            }
        }

        #endregion

        #region Cancel Button

        /// <summary>
        /// Gets or sets the text for the Cancel button.  Default is "Cancel".
        /// </summary>
        public string CancelText
        {
            get { return this.cancelText; }
            set
            {
                // Same rule as OkText: an empty current value always accepts the new value and
                // raises the notification.
                if (string.IsNullOrEmpty(this.cancelText) ||
                    !this.cancelText.Equals(value, StringComparison.CurrentCulture))
                {
                    this.cancelText = value;
                    this.InvokePropertyChanged("CancelText");
                }
            }
        }

        /// <summary>
        /// The cancel command.
        /// </summary>
        public ICommand CancelCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Visibility for the Cancel button.  Default is Visible.
        /// </summary>
        public Visibility CancelButtonVisibility
        {
            get { return this.cancelButtonVisibility; }
            set
            {
                if (this.cancelButtonVisibility != value)
                {
                    this.cancelButtonVisibility = value;
                    this.InvokePropertyChanged("CancelButtonVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether the cancel button is enabled.
        /// </summary>
        public bool CancelButtonEnabled
        {
            get { return this.cancelButtonEnabled; }
            set
            {
                if (this.cancelButtonEnabled != value)
                {
                    this.cancelButtonEnabled = value;
                    this.InvokePropertyChanged("CancelButtonEnabled");
                }
            }
        }

        #endregion Cancel Button

        #region Hooks

        /// <summary>
        /// A call back to the derived class when OK has been clicked.
        /// The user input has been validated and column validation is complete.
        /// Derived classes override this to apply the user input to the underlying data for their dialog.
        /// </summary>
        protected abstract void SaveChangesInternal();

        #endregion Hooks

        #region Dialog Handling

        /// <summary>
        /// Gets or sets the MMC View associated with the dialog.
        /// </summary>
        public IMmcDialogView View
        {
            get
            {
                return this.view;
            }
            set
            {
                // The value and its Window must be non-null, because the setter subscribes to
                // Window.Closing straight away.
                this.view = value;
                // While IsBusy is true, attempts to close the window are cancelled so background
                // save or cancel work keeps its dialog. Close sets isClosing first, so a
                // programmatic close still goes through. Every assignment adds another handler to
                // the assigned view's window.
                this.view.Window.Closing += (sender, e) =>
                    {
                        if (!this.isClosing && this.IsBusy)
                        {
                            e.Cancel = true;
                            return;
                        }
                    };
                // Applies a WindowTitle that was set before the view existed.
                this.SetWindowTitle();
            }
        }

        /// <summary>
        /// Close the dialog and set the result.
        /// </summary>
        /// <param name="dialogResult">Dialog result to set.</param>
        public void Close(DialogResult dialogResult)
        {
            // Without a view, nothing happens and no dialog result is recorded.
            if (this.View != null)
            {
                // This must be set before any window closes. OkClickCompleted and
                // CancelClickCompleted call Close while IsBusy is still true, and the Closing
                // guard would otherwise cancel the close.
                this.isClosing = true;
                // The result is recorded before closing, so it is in place when the view's window
                // closes.
                this.View.DialogResult = dialogResult;
                if (this.Window != null)
                {
                    this.Window.Close();
                }

                if (this.View != null)
                {
                    this.View.Close();
                }
            }
        }

        #endregion Dialog Handling

        #region Titles

        /// <summary>
        /// Gets or sets the title for the dialog.  The title appears inside the dialog at the top, with the description underneath.  
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set
            {
                // Same rule as OkText: an empty current title always accepts the new value.
                if (string.IsNullOrEmpty(this.title) ||
                    !this.title.Equals(value, StringComparison.CurrentCulture))
                {
                    this.title = value;
                    this.InvokePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Gets or sets the title for the window.  The window title appears at the top of the window.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return this.windowTitle;
            }

            set
            {
                if (this.windowTitle != value)
                {
                    this.windowTitle = value;
                    this.InvokePropertyChanged("WindowTitle");
                }

                // Runs even when the title did not change, so assigning the same text again pushes
                // it to the view window again.
                this.SetWindowTitle();
            }
        }

        /// <summary>
        /// Gets or sets the description for the dialog.  This appears inside the dialog under the title.  
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set
            {
                // Same rule as OkText: an empty current description always accepts the new value.
                if (string.IsNullOrEmpty(this.description) ||
                    !this.description.Equals(value, StringComparison.CurrentCulture))
                {
                    this.description = value;
                    this.InvokePropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Sets the window title
        /// </summary>
        private void SetWindowTitle()
        {
            // A null or empty title leaves the window's current caption unchanged.
            if (this.View != null && this.View.Window != null && !string.IsNullOrEmpty(this.WindowTitle))
            {
                this.View.Window.Text = this.WindowTitle;
            }
        }

        /// <summary>
        /// Gets or sets the command for the description URL.
        /// </summary>
        public ICommand DescriptionUrlCommand
        {
            get;
            set;
        }
        #endregion Titles

        #region Cancel Handling

        /// <summary>
        /// A call back to the derived class when the Cancel button has been clicked.
        /// This dialog will be closed after the cancel method completes.
        /// </summary>
        /// <param name="obj">
        /// Command parameter.
        /// </param>
        private void CancelClicked(object obj)
        {
            // Both buttons are disabled so that neither OK nor another Cancel can start while the
            // cancel work runs.
            this.CancelButtonEnabled = false;
            this.OkButtonEnabled = false;
            this.ExecuteCancel();
        }

        /// <summary>
        /// Begin the cancel operation.
        /// </summary>
        private void ExecuteCancel()
        {
            // CancelInternal runs on a thread-pool thread and must not touch UI objects.
            // RunWorkerCompleted is raised back on the UI thread that called RunWorkerAsync.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => this.CancelInternal();
            worker.RunWorkerCompleted += this.CancelClickCompleted;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// A call back to the derived class when the Cancel button has been clicked.
        /// Derived classes override this to perform actions on the underlying data for their dialog.
        /// </summary>
        protected virtual void CancelInternal() { }

        /// <summary>
        /// Handles the completion of the cancel operation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void CancelClickCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown by CancelInternal arrives here as e.Error. The error is shown
            // and the dialog stays open.
            if (e.Error != null)
            {
                MessageBoxProvider.ShowError(
                    Resources.DialogViewModelBase_CancelClickCompleted_An_error_occured,
                    e.Error);
                this.CancelButtonEnabled = true;
                this.OkButtonEnabled = true;
            }
            else
            {
                // The derived completion step runs on the UI thread before the dialog closes with
                // DialogResult.Cancel.
                this.CancelCompletedInternal();
                this.Close(DialogResult.Cancel);
            }

            // This is cleared after Close, which is why Close relies on isClosing rather than on
            // IsBusy.
            IsBusy = false;
        }

        /// <summary>
        /// Overidden by dialogs that need to do stuff on the main thread when cancel is complete
        /// </summary>
        protected virtual void CancelCompletedInternal() { }

        #endregion Cancel Handling

        #region OK Handling

        /// <summary>
        /// A call back to the derived class when the OK button has been clicked.
        /// When the user input is valid, the SaveChangesInternal method is called, and the the dialog is closed.
        /// Validation is performed on the dialog by the ValidateInternal method.
        /// Derived classes override this to validate values in the ValidateInternal method, and to 
        /// perform actions on the underlying data for their dialog in the SaveChangesInternal method.
        /// </summary>
        /// <param name="obj">
        /// Command parameter.
        /// </param>
        private void OkClick(object obj)
        {
            if (this.isSaving)
            {
                return;
            }

            // Set before validation so the wait cursor already shows during ValidateInternal. On
            // success it stays true until OkClickCompleted.
            this.IsBusy = true;
            if (!this.CheckIsValid())
            {
                this.IsBusy = false;
                return;
            }

            this.ExecuteSaveChanges();
        }
        
        /// <summary>
        /// Checks internal validation
        /// </summary>
        private bool CheckIsValid()
        {
            try
            {
                // Resetting first means a derived validator that neither sets IsValid nor calls
                // the base leaves the input invalid. It also stops an old InvalidReason from being
                // shown again.
                this.ResetInvalidFlags();
                this.ValidateInternal();

                // Show error dialog if things are not valid and there is a reason we can show
                if (!this.IsValid && !string.IsNullOrEmpty(this.InvalidReason))
                {
                    Logger.TraceInfo("InvalidReason {0}", this.invalidReason);
                    this.MessageBoxProvider.ShowWarning(this.InvalidReason);

                    // Raise validation error
                    if (this.ValidationError != null)
                    {
                        this.ValidationError();
                    }
                }

                // Returns false both when a reason was reported and when IsValid is false with an
                // empty InvalidReason. In the second case the user sees no message and the dialog
                // stays open.
                return this.IsValid;
            }
            catch (Exception ex)
            {
                // An exception from ValidateInternal is shown and counts as invalid input, so
                // OkClick clears IsBusy and SaveChangesInternal is not called.
                this.MessageBoxProvider.ShowError(Presentation.Properties.Resources.DialogViewModelBase_CheckIsValid_An_error_occured_when_attempting_to_validate_your_input, ex);

                // Raise validation error
                if (this.ValidationError != null)
                {
                    this.ValidationError();
                }

                return false;
            }
        }

        /// <summary>
        /// Reset validity
        /// </summary>
        private void ResetInvalidFlags()
        {
            this.IsValid = false;
            this.InvalidReason = null;
        }

        /// <summary>
        /// A call back to the derived class when the Ok button has been clicked.
        /// Sets the IsValid flag.
        /// Derived classes override this to validate the user input.
        /// </summary>
        protected virtual void ValidateInternal()
        {
            // The default accepts any input. Overrides that skip the base call must set IsValid
            // themselves.
            this.IsValid = true;
        }

        /// <summary>
        /// Perform the OK operation and close the window when valid.
        /// </summary>
        private void ExecuteSaveChanges()
        {
            // SaveChangesInternal runs on a thread-pool thread and must not touch UI objects.
            // OkClickCompleted runs back on the UI thread.
            this.isSaving = true;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => this.SaveChangesInternal();
            worker.RunWorkerCompleted += this.OkClickCompleted;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Handles the completion of the OK operation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void OkClickCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On failure the error is shown and the dialog stays open with IsBusy cleared, so OK
            // can be clicked again.
            if (e.Error != null)
            {
                this.MessageBoxProvider.ShowError(
                    Resources.DialogViewModelBase_OkClickCompleted_An_error_occured,
                    e.Error);
            }
            else
            {
                // The derived completion step runs on the UI thread before the dialog closes with
                // DialogResult.OK.
                this.SaveChangesCompletedInternal();
                this.Close(DialogResult.OK);
            }

            this.isSaving = false;
            this.IsBusy = false;
        }

        /// <summary>
        /// Overidden by dialogs that need to do stuff on the main thread when ok has completed
        /// </summary>
        protected virtual void SaveChangesCompletedInternal() { }

        #endregion OK Handling

        protected IntPtr GetWindowHandle()
        {
            // Returns IntPtr.Zero when there is no view or view window yet, for example before
            // View has been assigned.
            if (this.View != null && view.Window != null)
            {
                return this.View.Window.Handle;
            }

            return IntPtr.Zero;
        }
    }
}
