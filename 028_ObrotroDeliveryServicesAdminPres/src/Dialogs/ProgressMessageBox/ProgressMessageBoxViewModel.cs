/*
 * Holds the state shown by a progress dialog. That state is a pair of phase flags (in progress,
 * completed), the texts and icon for each phase, and a percentage. Each notifying property raises
 * the base class's InvokePropertyChanged only when its value actually changes. Changing either
 * phase flag recomputes the OK and Cancel button states through SetButtonStates. Setting
 * IsCompleted to true also clears InProgress, so finishing moves the dialog out of the progress
 * phase in one call.
 */
using System.Windows;
using System.Windows.Threading;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox
{
    public class ProgressMessageBoxViewModel : DialogViewModelBase
    {
        public ProgressMessageBoxViewModel(IMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        {
            IsBusy = true;
            // The backing fields already default to false, so these two assignments change nothing
            // and do not reach SetButtonStates; the button properties keep whatever the base class
            // gave them until a phase flag first changes.
            InProgress = false;
            IsCompleted = false;

            ShowHeaderContent = false;
            ShowFooterContent = false;
            
            ProgressPercent = 0;
        }

        private bool showHeaderContent;
        private bool showFooterContent;
        private bool inProgress;
        private bool isCompleted;
        private int progressPercent;
        private string inProgressMessage;
        private string completedTitle;
        private string completedMessage;
        Icon completedIcon;

        #region IDialogViewModel Members

        /// <summary>
        /// Picks one of three button layouts, checking InProgress before IsCompleted: in progress
        /// shows a disabled OK and hides Cancel; completed enables OK and hides Cancel; neither
        /// hides OK and shows an enabled Cancel. If InProgress is set true after completion, the
        /// progress branch wins.
        /// </summary>
        void SetButtonStates()
        {
            if(InProgress)
            {
                OkButtonVisibility = Visibility.Visible;
                OkButtonEnabled = false;
                CancelButtonVisibility = Visibility.Collapsed;
                return;
            }
            else if(IsCompleted)
            {
                OkButtonVisibility = Visibility.Visible;
                OkButtonEnabled = true;
                CancelButtonVisibility = Visibility.Collapsed;
                return;
            }
            else
            {
                OkButtonVisibility = Visibility.Collapsed;
                CancelButtonVisibility = Visibility.Visible;
                CancelButtonEnabled = true;
                return;
            }
        }

        protected override void SaveChangesInternal()
        {
            
        }
        #endregion

        #region Methods
        public virtual Dispatcher Dispatcher { get; set; }
        public virtual void Initialize()
        {
            
        }

        #endregion

        #region Properties

        public bool ShowHeaderContent
        {
            get { return showHeaderContent; }
            set
            {
                if (this.showHeaderContent != value)
                {
                    this.showHeaderContent = value;
                    this.InvokePropertyChanged("ShowHeaderContent");
                }
            }
        }

        public bool ShowFooterContent
        {
            get { return showFooterContent; }
            set
            {
                if (this.showFooterContent != value)
                {
                    this.showFooterContent = value;
                    this.InvokePropertyChanged("ShowFooterContent");
                }
            }
        }

        public bool InProgress
        {
            get { return inProgress; }
            set
            {
                if (this.inProgress != value)
                {
                    this.inProgress = value;
                    SetButtonStates();
                    this.InvokePropertyChanged("InProgress");
                }
            }
        }

        public bool IsCompleted
        {
            get { return isCompleted; }
            set
            {
                if (this.isCompleted != value)
                {
                    this.isCompleted = value;
                    // The nested InProgress setter runs SetButtonStates and raises its own
                    // notification before this setter does; because isCompleted is already true by
                    // then, that inner pass lands on the completed branch rather than the idle
                    // one.
                    if (isCompleted) InProgress = false;
                    SetButtonStates();
                    this.InvokePropertyChanged("IsCompleted");
                }
            }
        }

        public string InProgressMessage
        {
            get
            {
                return inProgressMessage;
            }
            set
            {
                if(inProgressMessage != value)
                {
                    inProgressMessage = value;
                    this.InvokePropertyChanged("InProgressMessage");
                }
            }
        }

        public string CompletedTitle
        {
            get 
            {
                return completedTitle;
            }
            set
            {
                if (completedTitle != value)
                {
                    completedTitle = value;
                    this.InvokePropertyChanged("CompletedTitle");
                }
            }
        }

        public string CompletedMessage
        {
            get
            {
                return completedMessage;
            }
            set
            {
                if (completedMessage != value)
                {
                    completedMessage = value;
                    this.InvokePropertyChanged("CompletedMessage"); 
                }
            }
        }

        public Icon CompletedIcon
        {
            get
            {
                return completedIcon;
            }
            set
            {
                if (completedIcon != value)
                {
                    completedIcon = value;
                    this.InvokePropertyChanged("CompletedIcon");
                }
            }
        }

        /// <summary>
        /// Plain auto-property: setting it raises no change notification, so a bound view only sees
        /// the value present when it read it.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Stored exactly as given with no clamping to 0–100; a notification is raised only on an
        /// actual change.
        /// </summary>
        public int ProgressPercent
        {
            get
            {
                return progressPercent;
            }
            set
            {
                if(progressPercent != value)
                {
                    progressPercent = value;
                    InvokePropertyChanged("ProgressPercent");
                }
            }
        }

        /// <summary>
        /// Like ErrorMessage, this raises no notification when set.
        /// </summary>
        public bool IsIndeterminate { get; set; }
        #endregion
    }
}
