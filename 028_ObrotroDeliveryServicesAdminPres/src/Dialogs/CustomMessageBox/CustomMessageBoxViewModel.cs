namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
    #region Using Directives

    #endregion Using Directives

    /// <summary>
    /// A dialog box which displays a custom message box
    /// </summary>
    public class CustomMessageBoxViewModel : DialogViewModelBase
    {
        #region Fields

        private string message;

        private CustomMessageBoxIcon icon;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CustomMessageBoxViewModel.
        /// </summary>
        public CustomMessageBoxViewModel(IMessageBoxProvider messageBoxProvider):base(messageBoxProvider)
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the CustomMessageBoxViewModel.
        /// </summary>
        public CustomMessageBoxViewModel()
            : base(null)
        {

        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message
        {
            get
            {
                return this.message;
            }

            set
            {
                // Ordinal comparison. Null is accepted and stored like any other value.
                if (this.message != value)
                {
                    this.message = value;
                    this.InvokePropertyChanged("HasMessage");
                    this.InvokePropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// Gets or sets the message icon.
        /// </summary>
        public CustomMessageBoxIcon Icon
        {
            get
            {
                return this.icon;
            }

            set
            {
                // The icon is stored only on change, so repeated calls with the same icon raise
                // nothing.
                if (this.icon != value)
                {
                    this.icon = value;
                    this.InvokePropertyChanged("Icon");
                }
            }
        }
        #endregion Properties

        #region Hooks
        
        /// <summary>
        /// A call back to the derived class when OK has been clicked.
        /// The user input has been validated and column validation is complete.
        /// Derived classes override this to apply the user input to the underlying data for their dialog.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            // There is nothing to save. OK still runs this on a background worker, then closes the
            // box with DialogResult.OK.
            return;
        }
        #endregion Hooks
    }
}
