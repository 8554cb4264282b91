namespace Obrotro.GroupPolicy.Schema
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows.Input;
    using Obrotro.GroupPolicy.Schema.Resources;
    using Obrotro.Windows;
    using Obrotro.Windows.Input;

    /// <summary>
    /// A sinple multi-string view model.
    /// </summary>
    public class SimpleMultiStringViewModel : INotifyPropertyChanged
    {
        private const string _Property = "Values";
        private readonly IDialogHost _dialogHost;
        private readonly object _settingObject;
        private IEnumerable<StringItem> _stringList;
        private readonly IDictionary<Type, IDictionary> _stringTables;
        private int _selectedItemIndex;
        private StringItem _selectedItem;
        private bool _inEditMode;
        private bool _newItemMode;
        private RelayCommand _newListItemCommand;
        private RelayCommand _editListItemCommand;
        private RelayCommand _deleteListItemCommand;
        private RelayCommand _moveListItemUpCommand;
        private RelayCommand _moveListItemDownCommand;
        private RelayCommand _acceptEditCommand;
        private RelayCommand _cancelEditCommand;

        /// <summary>
        /// Initializes a new instance of the SimpleMultiStringViewModel class.
        /// </summary>
        /// <param name="dialogHost">The IDialogHost which will host the confirm question dialog.</param>
        /// <param name="setting">The SoC multistring setting object.</param>
        /// <param name="stringTables">Associates each element of the multistring with a user-facing label.</param>
        public SimpleMultiStringViewModel(IDialogHost dialogHost, object setting, IDictionary<Type, IDictionary> stringTables)
        {
            this._dialogHost = dialogHost;
            this._settingObject = setting;
            this._stringTables = stringTables;

            // StringList must be built before StringListView is read, because that getter counts
            // it.
            this.UpdateStringList();
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the user-facing string for the setting.
        /// </summary>
        public string Label
        {
            get
            {
                if (this._stringTables[this._settingObject.GetType()].Contains("Value"))
                {
                    return this._stringTables[this._settingObject.GetType()]["Value"].ToString();
                }
                else
                {
                    return Strings.MultistringLabel;
                }
            }
        }

        /// <summary>
        /// Gets the user-facing label for StringListView.
        /// </summary>
        public string LabelForFormattedValue
        {
            get
            {
                if (this._stringTables[this._settingObject.GetType()].Contains("Value"))
                {
                    return this._stringTables[this._settingObject.GetType()]["Value"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the TransactionalCollection of multi-strings. 
        /// </summary>
        public Utilities.Transactions.TransactionalCollection<string> Values
        {
            get
            {
                return (Utilities.Transactions.TransactionalCollection<string>)TypeDescriptor.GetProperties(this._settingObject)[_Property].GetValue(this._settingObject);
            }
        }

        /// <summary>
        /// Gets or sets the StringItem list of multi-strings. 
        /// </summary>
        public IEnumerable<StringItem> StringList
        {
            get 
            {
                return this._stringList; 
            }

            set 
            { 
                this._stringList = value;
                this.OnPropertyChanged("StringList");
                // StringListView is derived from StringList, so both are raised together.
                this.OnPropertyChanged("StringListView");
            }
        }

        /// <summary>
        /// Gets the multi-string in the format label value[;value].
        /// </summary>
        public string StringListView
        {
            get 
            { 
                var sb = new StringBuilder();
                // This countdown puts a separator after every item except the last; for three
                // items "a", "b", "c" it gives "a;b;c".
                int sCount = this.StringList.Count() - 1;

                foreach (StringItem s in this.StringList)
                {
                    sb.Append(s.Item);

                    if (sCount > 0)
                    {
                        sb.Append(";");
                    }

                    sCount--;
                }

                if (this.LabelForFormattedValue.Equals(string.Empty))
                {
                    return sb.ToString();
                }
                else
                {
                    // When a label exists: label, one space, then the joined values.
                    return this.LabelForFormattedValue + " " + sb;
                }
            }
        }

        /// <summary>
        /// Gets the NewListItemCommand.
        /// </summary>
        public ICommand NewListItemCommand
        {
            get
            {
                if (this._newListItemCommand == null)
                {
                    this._newListItemCommand = new RelayCommand(this.ExecuteNewListItemCommand, this.CanExecuteNewListItemCommand);
                }

                return this._newListItemCommand;
            }
        }

        /// <summary>
        /// Gets the EditListItemCommand.
        /// </summary>
        public ICommand EditListItemCommand
        {
            get
            {
                if (this._editListItemCommand == null)
                {
                    this._editListItemCommand = new RelayCommand(this.ExecuteEditListItemCommand, this.CanExecuteEditListItemCommand);
                }

                return this._editListItemCommand;
            }
        }

        /// <summary>
        /// Gets the DeleteListItemCommand.
        /// </summary>
        public ICommand DeleteListItemCommand
        {
            get
            {
                if (this._deleteListItemCommand == null)
                {
                    this._deleteListItemCommand = new RelayCommand(this.ExecuteDeleteListItemCommand, this.CanExecuteDeleteListItemCommand);
                }

                return this._deleteListItemCommand;
            }
        }

        /// <summary>
        /// Gets the AcceptEditCommand.
        /// </summary>
        public ICommand AcceptEditCommand
        {
            get
            {
                if (this._acceptEditCommand == null)
                {
                    this._acceptEditCommand = new RelayCommand(this.ExecuteAcceptEditCommand);
                }

                return this._acceptEditCommand;
            }
        }

        /// <summary>
        /// Gets the CancelEditCommand.
        /// </summary>
        public ICommand CancelEditCommand
        {
            get
            {
                if (this._cancelEditCommand == null)
                {
                    this._cancelEditCommand = new RelayCommand(this.ExecuteCancelEditCommand);
                }

                return this._cancelEditCommand;
            }
        }

        /// <summary>
        /// Gets the MoveListItemUpCommand.
        /// </summary>
        public ICommand MoveListItemUpCommand
        {
            get
            {
                if (this._moveListItemUpCommand == null)
                {
                    this._moveListItemUpCommand = new RelayCommand(this.ExecuteMoveListItemUpCommand, this.CanExecuteMoveListItemUpCommand);
                }

                return this._moveListItemUpCommand;
            }
        }

        /// <summary>
        /// Gets the MoveListItemDownCommand.
        /// </summary>
        public ICommand MoveListItemDownCommand
        {
            get
            {
                if (this._moveListItemDownCommand == null)
                {
                    this._moveListItemDownCommand = new RelayCommand(this.ExecuteMoveListItemDownCommand, this.CanExecuteMoveListItemDownCommand);
                }

                return this._moveListItemDownCommand;
            }
        }

        /// <summary>
        /// Gets or sets the selected item index.
        /// </summary>
        public int SelectedItemIndex
        {
            get 
            { 
                return this._selectedItemIndex; 
            }

            set 
            { 
                this._selectedItemIndex = value;
                this.OnPropertyChanged("SelectedItemIndex");
            }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        public StringItem SelectedItem
        {
            get 
            { 
                return this._selectedItem; 
            }

            set 
            { 
                this._selectedItem = value;
                this.OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Gets a value indicating whether it is in edit mode.
        /// </summary>
        public bool IsEditMode
        {
            get 
            {
                // Both the edit flag and the new-item flag block the list commands until accept or
                // cancel.
                return this._inEditMode || this._newItemMode;
            }
        }

        /// <summary>
        /// Handle the CanXXX action of NewListItemCommand.
        /// </summary>
        /// <param name="parameter">Not used for this time.</param>
        /// <returns>It returns true for executing NewListItemCommand.</returns>
        private bool CanExecuteNewListItemCommand(object parameter)
        {
            return !this.IsEditMode;
        }

        /// <summary>
        /// Handle the DoXXX action of NewListItemCommand.
        /// </summary>
        /// <param name="parameter">Not used for this time.</param>
        private void ExecuteNewListItemCommand(object parameter)
        {
            // An empty string is added to Values before editing starts, so cancelling must take it
            // out again.
            this.Values.Add(string.Empty);
            this.UpdateStringList();
            // The new item is last, so its index is Count - 1; setting the index is expected to
            // update SelectedItem through the ListBox binding before the next line uses it.
            this.SelectedItemIndex = this.Values.Count - 1;
            this.SelectedItem.IsItemBeingEdited = true;
            // This flag marks the item as unsaved, so cancel removes it instead of restoring it.
            this._newItemMode = true;
        }

        /// <summary>
        /// Handle the CanXXX action of EditListItemCommand.
        /// </summary>
        /// <param name="parameter">Not used for this time.</param>
        /// <returns>It returns true for executing EditListItemCommand.</returns>
        private bool CanExecuteEditListItemCommand(object parameter)
        {
            return !this.IsEditMode && this.SelectedItem != null;
        }

        /// <summary>
        /// Handle the DoXXX action of EditListItemCommand.
        /// </summary>
        /// <param name="parameter">Not used for this time.</param>
        private void ExecuteEditListItemCommand(object parameter)
        {
            if (this.SelectedItem != null)
            {
                this.SelectedItem.IsItemBeingEdited = true;
                this._inEditMode = true;
            }
        }

        /// <summary>
        /// Handle the CanXXX action of DeleteListItemCommand.
        /// </summary>
        /// <param name="parameter">Not used for this time.</param>
        /// <returns>It returns true for executing DeleteListItemCommand.</returns>
        private bool CanExecuteDeleteListItemCommand(object parameter)
        {
            return !this.IsEditMode && this.SelectedItem != null;
        }

        /// <summary>
        /// Handle the DoXXX action of DeleteListItemCommand.
        /// </summary>
        /// <param name="parameter">Not used for this time.</param>
        private void ExecuteDeleteListItemCommand(object parameter)
        {
            if (this.SelectedItem != null)
            {
                var caption = SimpleMultiStringEditStrings.DeleteCaption;
                var deleteMessage = SimpleMultiStringEditStrings.DeleteMessage(this.SelectedItem.Item);
                var msgBox = new CtxMessageBox() { Caption = caption, Text = deleteMessage, Icon = GalretiaMessageBoxIcon.Warning, Buttons = GalretiaMessageBoxButton.OKCancel };

                // Only an explicit true removes the item; Cancel, closing or null leave the list
                // as it is.
                if (this._dialogHost.ShowDialog(msgBox) == true)
                {
                    int deleteItemIndex = this.SelectedItem.Index;
                    this.Values.RemoveAt(deleteItemIndex);
                    this.UpdateStringList();

                    // Example: deleting index 2 of 3 leaves Count 2, so the selection moves to
                    // index 1; deleting the only item sets it to -1, meaning no selection.
                    if (deleteItemIndex < this.Values.Count)
                    {
                        this.SelectedItemIndex = deleteItemIndex;
                    }
                    else
                    {
                        this.SelectedItemIndex = deleteItemIndex = deleteItemIndex - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Handle the DoXXX action of AcceptEditCommand.
        /// </summary>
        /// <param name="parameter">The StringItem instance of the item edit is done.</param>
        private void ExecuteAcceptEditCommand(object parameter)
        {
            StringItem param = (StringItem)parameter;
            // Index is the item's position when the list was built, so Values must not be
            // reordered while an edit is open.
            this.Values[param.Index] = param.Item;
            param.IsItemBeingEdited = false;
            this._inEditMode = false;
            this._newItemMode = false;
            // The list is rebuilt, which drops every StringItem, so selection is set again by
            // index.
            this.UpdateStringList();
            this.SelectedItemIndex = param.Index;
        }

        /// <summary>
        /// Handle the DoXXX action of CancelEditCommand
        /// </summary>
        /// <param name="parameter">The StringItem instance of the item edit is canceled.</param>
        private void ExecuteCancelEditCommand(object parameter)
        {
            StringItem param = (StringItem)parameter;

            // A new item is removed on cancel and selection goes to the top; an existing item gets
            // its stored value back.
            if (this._newItemMode)
            {
                this.Values.RemoveAt(param.Index);
                this._newItemMode = false;
                this.UpdateStringList();
                this.SelectedItemIndex = 0;
            }
            else if (this._inEditMode)
            {
                param.Item = this.Values[param.Index];
                param.IsItemBeingEdited = false;
                this._inEditMode = false;
                this.UpdateStringList();
                this.SelectedItemIndex = param.Index;
            }
        }

        /// <summary>
        /// Handle the CanXXX action of MoveListItemUpCommand.
        /// </summary>
        /// <param name="parameter">Not used for this command.</param>
        /// <returns>It returns true for executing the command.</returns>
        private bool CanExecuteMoveListItemUpCommand(object parameter)
        {
            return this.SelectedItem != null && this.SelectedItem.Index > 0 && !this.IsEditMode;
        }

        /// <summary>
        /// Handle the CanXXX action of MoveListItemDownCommand.
        /// </summary>
        /// <param name="parameter">Not use for this command.</param>
        /// <returns>It returns true for executing the command.</returns>
        private bool CanExecuteMoveListItemDownCommand(object parameter)
        {
            // Down is allowed only when a later item exists, so Index + 1 is always in range.
            return this.SelectedItem != null && this.Values != null && this.SelectedItem.Index < this.Values.Count - 1 && !this.IsEditMode;
        }

        /// <summary>
        /// Handle the DoXXX action of MoveListItemUpCommand.
        /// </summary>
        /// <param name="parameter">Not used for this command.</param>
        private void ExecuteMoveListItemUpCommand(object parameter)
        {
            int itemIndex = this.SelectedItem.Index;
            // The pre-decrement makes the target one above the source; for example Move(3, 2),
            // after which 2 is selected.
            this.Values.Move(itemIndex, --itemIndex);
            this.UpdateStringList();
            this.SelectedItemIndex = itemIndex;
        }

        /// <summary>
        /// Handle the DoXXX action of MoveListItemDownCommand
        /// </summary>
        /// <param name="parameter">Not used for this command.</param>
        private void ExecuteMoveListItemDownCommand(object parameter)
        {
            int itemIndex = this.SelectedItem.Index;
            this.Values.Move(itemIndex, ++itemIndex);
            this.UpdateStringList();
            this.SelectedItemIndex = itemIndex;
        }

        /// <summary>
        /// Update the StringItem list property.
        /// </summary>
        private void UpdateStringList()
        {
            // Select is deferred, so each enumeration makes new StringItem objects from the
            // current Values; StringListView and the ListBox get separate instances.
            this.StringList = this.Values.Select((string s, int index) =>
            {
                return new StringItem { Item = s, Index = index };
            });
        }

        /// <summary>
        /// Called whenever a new value is assigned to a public property.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        protected virtual void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
