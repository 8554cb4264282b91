/*
 * Backs the add/edit dialog for one Flash URL entry. It holds a working entry: a fresh one when
 * adding, or a copy of the chosen entry when editing. It turns that entry's action into three
 * radio-style flags and its instance into an any/specific pair. Setting a flag to true writes the
 * matching action token into the working entry, and the any-instance setter clears the instance
 * text. OK and Cancel set the dialog window's DialogResult, and the list view model reads
 * HDXFlashUrlCompatEntry only when that result is true.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Obrotro.Windows.Input;

namespace Obrotro.ICA.MultimediaPolicies
{
    public class HDXFlashUrlCompatibilityViewModel : INotifyPropertyChanged
    {
        private RelayCommand _okCommand;
        private RelayCommand _cancelCommand;
        /// <summary>
        /// These defaults match a new entry: CLIENT action and any instance.
        /// </summary>
        private bool _isRenderClientAction = true;
        private bool _isRenderServerAction;
        private bool _isBlockAction;        
        private bool _isAnyInstance = true;
        private bool _isNotAnyInstance;
        private HDXFlashUrlCompatibilityEntry _hdxFlashUrlCompatEntry;

        public HDXFlashUrlCompatibilityViewModel()
        {
            Caption = Properties.Resources.AddHdxFlashUrlCaption;
            _hdxFlashUrlCompatEntry = new HDXFlashUrlCompatibilityEntry();
        }

        public HDXFlashUrlCompatibilityViewModel(HDXFlashUrlCompatibilityEntry hdxFlashUrl)
        {
            Caption = Properties.Resources.EditHdxFlashUrlCaption;
            // The dialog works on a copy, so the caller's entry is replaced only if the dialog is
            // accepted.
            _hdxFlashUrlCompatEntry = new HDXFlashUrlCompatibilityEntry(hdxFlashUrl);

            // An unknown action token leaves the client flag at its true default, while the copied
            // entry keeps the unknown token until a flag is set to true.
            switch (hdxFlashUrl.Action)
            {
                case HDXFlashUrlCompatibilityEntry.FlashUrlActionClient:
                    _isRenderClientAction = true;
                    break;
                case HDXFlashUrlCompatibilityEntry.FlashUrlActionServer:
                    _isRenderClientAction = false;
                    _isRenderServerAction = true;
                    break;
                case HDXFlashUrlCompatibilityEntry.FlashUrlActionBlock:
                    _isRenderClientAction = false;
                    _isBlockAction = true;
                    break;
            }

            // A null or empty instance means any instance.
            _isAnyInstance = (hdxFlashUrl.FlashInstance == null || hdxFlashUrl.FlashInstance.Length == 0);
            _isNotAnyInstance = !_isAnyInstance;
        }

        public string Caption { get; set; }

        public HDXFlashUrlCompatibilityEntry HDXFlashUrlCompatEntry
        {
            get
            {
                return _hdxFlashUrlCompatEntry;
            }
        }

        #region ICommand Members

        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                    _okCommand = new RelayCommand(ExecuteOkCommand, CanExecuteOkCommand);
                return _okCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new RelayCommand(ExecuteCancelCommand);
                return _cancelCommand;
            }
        }

        #endregion

        #region Command Handlers

        private void ExecuteOkCommand(object parameter)
        {
            // The parameter is expected to be the dialog Window; setting DialogResult closes it,
            // and the value becomes the ShowDialog result seen by the list view model.
            Window window = parameter as Window;
            window.DialogResult = true;
        }

        private void ExecuteCancelCommand(object parameter)
        {
            Window window = parameter as Window;
            window.DialogResult = false;
        }

        private bool CanExecuteOkCommand(object parameter)
        {
            return true;
        }

        #endregion

        #region Flash Action Radio Buttons and Related Properties

        public bool IsRenderClientAction
        {
            get
            {
                return _isRenderClientAction;
            }
            set
            {
                _isRenderClientAction = value;
                // The action is written only when this is set to true.
                if (value)
                    _hdxFlashUrlCompatEntry.Action = HDXFlashUrlCompatibilityEntry.FlashUrlActionClient;
                OnPropertyChanged("IsRenderClientAction");
            }
        }

        public bool IsRenderServerAction
        {
            get
            {
                return _isRenderServerAction;
            }
            set
            {
                // Setting this to false leaves the entry's action as it is; only the flag set to
                // true writes its token.
                _isRenderServerAction = value;
                if (value)
                    _hdxFlashUrlCompatEntry.Action = HDXFlashUrlCompatibilityEntry.FlashUrlActionServer;
                OnPropertyChanged("IsRenderServerAction");
            }
        }

        public bool IsBlockAction
        {
            get
            {
                return _isBlockAction;
            }
            set
            {
                _isBlockAction = value;
                if (value)
                    _hdxFlashUrlCompatEntry.Action = HDXFlashUrlCompatibilityEntry.FlashUrlActionBlock;
                OnPropertyChanged("IsBlockAction");
            }
        }

        public bool IsAnyInstance
        {
            get
            {
                return _isAnyInstance;
            }
            set
            {
                _isAnyInstance = value;
                OnPropertyChanged("IsAnyInstance");
                // The paired flag changes here without raising its own PropertyChanged
                // notification.
                _isNotAnyInstance = !_isAnyInstance;
                //Default Any Instance
                _hdxFlashUrlCompatEntry.FlashInstance = string.Empty;
            }
        }

        public bool IsNotAnyInstance
        {
            get
            {
                return _isNotAnyInstance;
            }
            set
            {
                // Leaves FlashInstance unchanged; IsAnyInstance is updated without raising its
                // notification.
                _isNotAnyInstance = value;
                OnPropertyChanged("IsNotAnyInstance");
                _isAnyInstance = !_isNotAnyInstance;
            }
        }

        #endregion

        protected virtual void OnPropertyChanged(string name)
        {
            // Raises PropertyChanged only when a handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
