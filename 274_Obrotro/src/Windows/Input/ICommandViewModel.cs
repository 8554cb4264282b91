/*
 * A read-only contract for binding a command with its label, description, image id and visibility,
 * with changes announced through INotifyPropertyChanged.
 */
namespace Obrotro.Windows.Input;

using System;
using System.ComponentModel;
using System.Windows.Input;

public interface ICommandViewModel : INotifyPropertyChanged {
    ICommand Command { get; }

    string DisplayName { get; }

    string Description { get; }

    Enum ImageId { get; }

    bool IsVisible { get; }
}
