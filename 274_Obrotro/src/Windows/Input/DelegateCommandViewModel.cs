/*
 * Exposes a command with a display name, description, image id and visibility for binding, and
 * raises PropertyChanged when a setter or Update changes a value. Visibility comes from an
 * optional handler that is evaluated only when Update runs. Update(true) also makes a wrapped
 * DelegateCommand re-raise CanExecuteChanged. An instance with a null command stands for a
 * separator.
 */
namespace Obrotro.Windows.Input;

using System;
using System.ComponentModel;
using System.Windows.Input;

public sealed class DelegateCommandViewModel : ICommandViewModel, INotifyPropertyChanged {
    private readonly ICommand _command;
    private readonly Func<bool> _isVisibleHandler;
    private string _displayName;
    private string _description;
    private Enum _imageId;
    /// <summary>
    /// Starts visible, so items without a handler show before any Update call.
    /// </summary>
    private bool _isVisible = true;

    public DelegateCommandViewModel(ICommand command)
        : this(command, null) {
    }

    public DelegateCommandViewModel(ICommand command, Func<bool> isVisibleHandler) {
        _command = command;
        _isVisibleHandler = isVisibleHandler;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// A separator is an ordinary instance with a null Command and no visibility handler; the null
    /// Command is its only distinguishing mark.
    /// </summary>
    public static DelegateCommandViewModel CreateSeparator() {
        return new DelegateCommandViewModel(null);
    }

    public ICommand Command {
        get { return _command; }
    }

    public string DisplayName {
        get { return _displayName; }
        set {
            // An equal value returns early, so a no-op assignment raises no PropertyChanged event.
            if (_displayName == value) {
                return;
            }
            _displayName = value;
            OnPropertyChanged("DisplayName");
        }
    }

    public string Description {
        get { return _description; }
        set {
            if (_description == value) {
                return;
            }
            _description = value;
            OnPropertyChanged("Description");
        }
    }

    public Enum ImageId {
        get { return _imageId; }
        set {
            // For Enum, == compares boxed references, so an equal value that was boxed separately
            // still counts as a change and raises the event.
            if (_imageId == value) {
                return;
            }
            _imageId = value;
            OnPropertyChanged("ImageId");
        }
    }

    public bool IsVisible {
        get { return _isVisible; }
        // The setter is private, so visibility changes only through Update.
        private set {
            if (_isVisible == value) {
                return;
            }
            _isVisible = value;
            OnPropertyChanged("IsVisible");
        }
    }

    public void Update() {
        Update(false);
    }

    public void Update(bool updateCommand) {
        // Without a handler the item stays visible. With a handler, its result is read again on
        // each call; a handler that starts returning false flips IsVisible once and raises one
        // PropertyChanged.
        IsVisible = _isVisibleHandler == null || _isVisibleHandler();
        if (updateCommand) {
            // Commands of any other type are left untouched, because only DelegateCommand offers
            // Update.
            var delegateCommand = _command as DelegateCommand;
            if (delegateCommand != null) {
                delegateCommand.Update();
            }
        }
    }

    private void OnPropertyChanged(string propertyName) {
        var handler = PropertyChanged;
        if (handler != null) {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
