/*
 * Keeps an observable list of Flash URL entries in step with the string list held by a
 * FlashUrlCompatibilityList, and exposes add, edit, remove and reorder commands to the list views.
 * The constructor parses each stored string into an entry. After that, every change to the entry
 * collection is copied onto the backing Values by index through the CollectionChanged handler. The
 * commands therefore only change the observable collection and never touch Values directly. Add
 * and edit open a modal dialog backed by HDXFlashUrlCompatibilityViewModel and commit its entry
 * only when the dialog returns true.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrotro.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Obrotro.ICA.MultimediaPolicies
{
    public class HDXFlashUrlCompatibilityListViewModel
    {
        private RelayCommand _addCommand, _editCommand, _removeCommand, _moveUpCommand, _moveDownCommand;
        /// <summary>
        /// This backing store's Values are kept in the same order as the entries below, with one
        /// serialized string per entry.
        /// </summary>
        private FlashUrlCompatibilityList _dataObject;

        private ObservableCollection<HDXFlashUrlCompatibilityEntry> _configuredHdxFlashUrlCompats =
            new ObservableCollection<HDXFlashUrlCompatibilityEntry>();
        
        public HDXFlashUrlCompatibilityListViewModel(object dataObject)
        {
            _dataObject = (FlashUrlCompatibilityList)dataObject;
            foreach (string str in _dataObject.Values)
            {
                _configuredHdxFlashUrlCompats.Add(new HDXFlashUrlCompatibilityEntry(str));
            }
            // The handler is subscribed after the initial fill, so loading the existing strings
            // does not insert them into Values a second time.
            _configuredHdxFlashUrlCompats.CollectionChanged += new NotifyCollectionChangedEventHandler(_configuredHdxFlashUrlCompats_CollectionChanged);
        }

        /// <summary>
        /// Copies each change of the entry collection onto Values at the same index; only Add, Move
        /// and Remove are handled, and for Add only the first new item is serialized.
        /// </summary>
        void _configuredHdxFlashUrlCompats_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    _dataObject.Values.Insert(e.NewStartingIndex, ((HDXFlashUrlCompatibilityEntry)e.NewItems[0]).Serialize());
                    break;
                case NotifyCollectionChangedAction.Move:
                    _dataObject.Values.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    _dataObject.Values.RemoveAt(e.OldStartingIndex);
                    break;

            }
        }

        public ObservableCollection<HDXFlashUrlCompatibilityEntry> ConfiguredHdxFlashUrls
        {
            get
            {
                return _configuredHdxFlashUrlCompats;
            }
        }

        public HDXFlashUrlCompatibilityEntry SelectedHdxFlashUrl { get; set; }

        #region ICommand Members

        public ICommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                    _addCommand = new RelayCommand(ExecuteAddCommand);
                return _addCommand;
            }
        }

        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                    _editCommand = new RelayCommand(ExecuteEditCommand, CanExecuteEditCommand);
                return _editCommand;
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                    _removeCommand = new RelayCommand(ExecuteRemoveCommand, CanExecuteRemoveCommand);
                return _removeCommand;
            }
        }

        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                    _moveUpCommand = new RelayCommand(ExecuteMoveUpCommand, CanExecuteMoveUpCommand);
                return _moveUpCommand;
            }
        }

        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                    _moveDownCommand = new RelayCommand(ExecuteMoveDownCommand, CanExecuteMoveDownCommand);
                return _moveDownCommand;

            }
        }

        #endregion

        #region Command Handlers

        private void ExecuteAddCommand(object parameter)
        {
            // The parameter is expected to be the calling UserControl, since the list editor
            // passes itself; that control's window becomes the dialog owner.
            Window window = Window.GetWindow(parameter as UserControl);
            HDXFlashUrlCompatibilityViewModel viewModel = new HDXFlashUrlCompatibilityViewModel();
            HDXFlashUrlCompatibilityEdit addView = new HDXFlashUrlCompatibilityEdit(viewModel) { Owner = window };

            // ShowDialog returns true only when the dialog's OK command sets DialogResult to true.
            if (addView.ShowDialog() == true)
            {
                //Model is updated automatically through Collection Changed Event
                _configuredHdxFlashUrlCompats.Add(viewModel.HDXFlashUrlCompatEntry);
            }
        }

        private bool CanExecuteEditCommand(object parameter)
        {
            return SelectedHdxFlashUrl != null;
        }

        private void ExecuteEditCommand(object parameter)
        {
            Window window = Window.GetWindow(parameter as UserControl);
            // The dialog view model works on a copy of the selected entry, so a cancelled edit
            // leaves the listed entry unchanged.
            HDXFlashUrlCompatibilityViewModel viewModel = new HDXFlashUrlCompatibilityViewModel(SelectedHdxFlashUrl);
            HDXFlashUrlCompatibilityEdit editView = new HDXFlashUrlCompatibilityEdit(viewModel) { Owner = window };

            if (editView.ShowDialog() == true)
            {
                //Model is updated automatically through Collection Changed Event
                int index = _configuredHdxFlashUrlCompats.IndexOf(SelectedHdxFlashUrl);
                // The index is read before removal so the edited copy returns to the same slot;
                // the Remove and then Insert raise Remove and Add events, which replace the string
                // in Values at that index.
                _configuredHdxFlashUrlCompats.Remove(SelectedHdxFlashUrl);
                _configuredHdxFlashUrlCompats.Insert(index, viewModel.HDXFlashUrlCompatEntry);
            }
        }

        private bool CanExecuteRemoveCommand(object parameter)
        {
            return SelectedHdxFlashUrl != null;
        }

        private void ExecuteRemoveCommand(object parameter)
        {
            //Model is updated automatically through Collection Changed Event
            _configuredHdxFlashUrlCompats.Remove(SelectedHdxFlashUrl);
        }

        private void ExecuteMoveUpCommand(object parameter)
        {
            // This runs only after CanExecuteMoveUpCommand allows it, so i is at least 1 and j at
            // least 0.
            int i = _configuredHdxFlashUrlCompats.IndexOf(SelectedHdxFlashUrl);
            int j = i - 1;
            _configuredHdxFlashUrlCompats.Move(i, j);
        }

        private bool CanExecuteMoveUpCommand(object parameter)
        {
            int i = -1;
            if (SelectedHdxFlashUrl != null)
            {
                i = _configuredHdxFlashUrlCompats.IndexOf(SelectedHdxFlashUrl);
            }
            // Returns false when nothing is selected (i stays -1), when the first entry is
            // selected (0), and when the selection is not in the list (-1).
            return i > 0;
        }

        private void ExecuteMoveDownCommand(object parameter)
        {
            int i = _configuredHdxFlashUrlCompats.IndexOf(SelectedHdxFlashUrl);
            int j = i + 1;
            _configuredHdxFlashUrlCompats.Move(i, j);
        }

        private bool CanExecuteMoveDownCommand(object parameter)
        {
            if (SelectedHdxFlashUrl != null)
            {
                int i = _configuredHdxFlashUrlCompats.IndexOf(SelectedHdxFlashUrl);
                // In a list of 3, indexes 0 and 1 may move down and index 2 may not.
                return i < _configuredHdxFlashUrlCompats.Count-1;
            }
            return false;
        }

        public string FormattedHDXFlashUrlList
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // i counts the entries still to come after the current one, so every pattern
                // except the last is followed by a comma: a, b and c give "a,b,c", and an empty
                // list gives an empty string.
                int i = _configuredHdxFlashUrlCompats.Count - 1;
                foreach(HDXFlashUrlCompatibilityEntry hdxUrl in _configuredHdxFlashUrlCompats)
                {
                    sb.Append(hdxUrl.UrlPattern);
                    if (i > 0)
                    {
                        sb.Append(",");
                    }
                    i--;
                }
                return sb.ToString();
            }
        }

        #endregion
    }
}
